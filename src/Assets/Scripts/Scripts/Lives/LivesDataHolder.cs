/*
 * Loads the lives state from PlayerPrefs when it exists, or creates defaults and saves them at
 * once, and writes the state back on demand. The stored value is the JSON text with each character
 * XOR-ed with a fixed key, then Base64-encoded over its UTF-8 bytes. Decrypt undoes the same steps
 * in reverse order.
 */
using System;
using UnityEngine;
using System.Text;

public class LivesDataHolder 
{
    private const int SECRET_KEY = 36;
    private const string LIVES_DATA_KEY = "LivesData";
    public LivesData Data;

	public LivesDataHolder()
	{
		if (PlayerPrefs.HasKey(LIVES_DATA_KEY))
		{
			Data = new LivesData(new JsonObject.JSON(Decrypt(PlayerPrefs.GetString(LIVES_DATA_KEY))));
        }
		else
		{
			Data = new LivesData();
			WriteData();
		}
	}

	public void WriteData()
	{
		PlayerPrefs.SetString(LIVES_DATA_KEY, Encrypt(Data.ToJsonObject().serialized));
		// Flushes PlayerPrefs to storage at once rather than at application exit.
		PlayerPrefs.Save();
	}

	

	private static string Encrypt(string input)
	{
		string encrypted = EncryptOrDecrypt(input, SECRET_KEY);
		string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(encrypted));
        return encoded;
	}
    
	private static string Decrypt(string input)
	{
		string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(input));
		string decrypted = EncryptOrDecrypt(decoded, SECRET_KEY);
		return decrypted;
	}    

	/// <summary>
	/// XOR with the same key is its own inverse, so this one routine both encodes and decodes.
	/// </summary>
	private static string EncryptOrDecrypt(string text, int key)
	{
		StringBuilder inSb = new StringBuilder(text);
		StringBuilder outSb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			int c = Convert.ToInt32(inSb.ToString().Substring(i, 1)[0]);
			c = c ^ key;
			outSb.Append(Char.ConvertFromUtf32(c));
		}
		return outSb.ToString();
	}
}
