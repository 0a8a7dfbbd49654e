using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh player: no objects, an empty PlayerPrefs in a folder of its own, the game's static state as
/// a new process has it. The local stand-in server runs once for the whole test run, on a copy of its data folder, and
/// UNITY_HOSTS sends the game's hosts to it. StartGame, RunUntil and Click drive the game as the host does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const float Step = 0.1f;

    private static List<KeyValuePair<FieldInfo, object>> _initialStatics;

    /// <summary>
    /// Runs once for the whole test run: one temp folder and one server, on a copy, so the build's
    /// server-data folder is never changed.
    /// </summary>
    static GameTest()
    {
        string folder = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
        string data = Path.Combine(folder, "server-data");
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "server-data"), data);
        StandInServer.Start(0, data);
        Environment.SetEnvironmentVariable("UNITY_HOSTS", StandInServer.HostsSetting());
    }

    protected GameTest()
    {
        // Every test starts with no objects, no saved prefs, the game's first static values and
        // cleared purchases, ads, URLs and cache.
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ResetGameStatics();
        OnePF.BillingTestControl.Reset();
        StandInServer.ClearValidPurchases();
        UnityEngine.Advertisements.Advertisement.Reset();
        Application.OpenedUrls.Clear();
        Caching.ClearCache();
    }

    /// <summary>The player quits: every object is destroyed (OnDisable, OnDestroy), so nothing stays subscribed to static events.</summary>
    public virtual void Dispose()
    {
        Quit();
    }

    private static void Quit()
    {
        // Only roots are destroyed, since destroying a root takes its children with it.
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            UnityEngine.Object.DestroyImmediate(root.gameObject);
        }
    }

    /// <summary>Starts the game as the player program does: loads "preloader" and runs frames until the menu has started.</summary>
    protected static void StartGame(float maxSeconds = 30f)
    {
        Scenes.Register();
        Engine.LoadScene(Scenes.First);
        bool reached = RunUntil(() => Engine.ActiveScene == "menu", maxSeconds);
        // AppController catches what fails in its start and reports it as the analytics event 1.6.
        string[] startErrors = AppController.GetInstance() == null ? new string[0]
            : AppController.GetAnalyticsSender().SentEvents.Where(e => e.event_id == "1.6").Select(e => e.event_label).ToArray();
        Assert.True(reached, "the game stayed in \"" + Engine.ActiveScene + "\"; start errors: " + string.Join("\n", startErrors)
            + "; exceptions: " + string.Join("\n", Engine.Exceptions));
        Engine.Frame(Step);
    }

    /// <summary>The player quits and starts the game again: what was saved stays, everything else is new.</summary>
    protected static void Restart()
    {
        // Save before quitting, so that Reload finds what the game saved. Quit before Reset, so
        // the objects' OnDisable and OnDestroy still run.
        PlayerPrefs.Save();
        Quit();
        Engine.Reset();
        PlayerPrefs.Reload();
        ResetGameStatics();
        // The Facebook SDK's memory goes with the process too.
        typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false);
        typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
        StartGame();
    }

    /// <summary>Runs frames of stand-in time until condition holds (true) or maxSeconds have passed (false).</summary>
    protected static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
    {
        // With Step 0.1 and maxSeconds 3 this runs about 30 frames. The condition is checked once
        // more after the last frame.
        for (float passed = 0f; passed <= maxSeconds; passed += Step)
        {
            if (condition())
            {
                return true;
            }
            Engine.Frame(Step);
        }
        return condition();
    }

    /// <summary>Taps the active object of that name (or path end, as "GameExitWindow/ExitButton"), as the host's click does.</summary>
    protected static void Click(string name)
    {
        Assert.True(Taps.Click(name), "no active object named " + name + "; can be clicked: " + string.Join(", ", Taps.Clickable()));
    }

    /// <summary>From the menu to the map past the first level's tutorial, the app update already offered today; the daily bonus is taken when offered.</summary>
    protected static void EnterMap()
    {
        AppUpdateController.Instance.WriteLastShowTimeForUpdateWindow();
        UserDataHolder.ReportNormalModeTutorialComplete();
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(2f);
        if (AppController.GetInstance().WindowsController.IsWindowActive(WindowType.DailyBonus))
        {
            Click("DailyBonusWindow/_takeButton");
        }
    }

    /// <summary>
    /// Sets every static field of the game's classes back to what a new process has: the values they held, after their
    /// static initializers, before the first test ran (arrays and collections copied, so no test sees another's changes).
    /// </summary>
    private static void ResetGameStatics()
    {
        // The snapshot is taken only once, before any test changes a static. RunClassConstructor
        // makes sure it holds the values after the static initializers.
        if (_initialStatics == null)
        {
            _initialStatics = new List<KeyValuePair<FieldInfo, object>>();
            // Open generic types are skipped, since their static fields cannot be read.
            foreach (Type type in typeof(AppController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Const and readonly fields are left as they are: const cannot be set, and
                    // readonly stays as its initializer left it.
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        _initialStatics.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> initial in _initialStatics)
        {
            // Copied again on every restore, so a test that changes a restored list never changes
            // the snapshot.
            initial.Key.SetValue(null, Copy(initial.Value));
        }
    }

    private static object Copy(object value)
    {
        if (value is Array array)
        {
            return array.Clone();
        }
        // Arrays and generic collections are shallow copies: their elements stay shared. A generic
        // collection is rebuilt through its constructor that takes a collection. Any other value
        // is kept as the same object.
        return value is ICollection && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), value) : value;
    }

    private static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // Relative paths keep the subfolders of server-data in the copy.
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
