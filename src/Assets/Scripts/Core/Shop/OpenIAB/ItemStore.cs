/*
 * Holds one store entry read from JSON: the store type, matched by enum name, and its public key.
 */
using System;
using UnityEngine;

public class ItemStore
{
    public StoreTypes Type;
    public string PublicKey;

    public void ReadFromJson(JsonObject.JSON jsonObject)
    {
        string type = jsonObject.ToString("type");
        // Enum.Parse throws if the "type" text is not a StoreTypes member name, which aborts
        // ReadJson.
        Type = (StoreTypes)Enum.Parse(typeof(StoreTypes), type);
        PublicKey = jsonObject.ToString("key");
    }
}
