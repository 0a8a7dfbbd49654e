using UnityEngine;

/// <summary>
/// Which servers the game talks to (the resource Resources/ServerConfig)
/// </summary>
public class ServerConfig : ScriptableObject
{
    public ServerType ApplicationUpdateServerType;
    public ServerType GameServerType;
}
