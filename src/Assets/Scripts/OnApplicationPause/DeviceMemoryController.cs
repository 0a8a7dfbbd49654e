/*
 * Wraps static methods of an Android Java class through AndroidJavaClass, one C# method per Java
 * method of the same name. Each call creates the class handle, invokes the method and disposes the
 * handle, so no state is kept between calls. The two memory-info readings come back as doubles and
 * the rest as longs.
 */
using UnityEngine;

public class DeviceMemoryController
{
    public long GetFreeMemory()
    {
        // The using block disposes the Java handle even when the call throws.
        using (AndroidJavaClass androidDevice = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
        {
            return androidDevice.CallStatic<long>("GetFreeMemory");
        }
    }

    public long GetTotalMemory()
    {
        using (AndroidJavaClass androidDevice = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
        {
            return androidDevice.CallStatic<long>("GetTotalMemory");
        }
    }

    public long GetUsedMemory()
    {
        using (AndroidJavaClass androidDevice = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
        {
            return androidDevice.CallStatic<long>("GetUsedMemory");
        }
    }

    public long GetMaxMemory()
    {
        using (AndroidJavaClass androidDevice = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
        {
            return androidDevice.CallStatic<long>("GetMaxMemory");
        }
    }

    public long GetTotalFreeMemory()
    {
        using (AndroidJavaClass androidDevice = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
        {
            return androidDevice.CallStatic<long>("GetTotalFreeMemory");
        }
    }

    public double GetFreeMemoryFromMemoryInfo()
    {
        using (AndroidJavaClass androidDevice = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
        {
            return androidDevice.CallStatic<double>("GetFreeMemoryFromMemoryInfo");
        }
    }

    public double GetAvailableMemoryFromMemoryInfo()
    {
        using (AndroidJavaClass androidDevice = new AndroidJavaClass("com.eva.devicememoryusage.DeviceMemoryUsage"))
        {
            return androidDevice.CallStatic<double>("GetAvailableMemoryFromMemoryInfo");
        }
    }
}
