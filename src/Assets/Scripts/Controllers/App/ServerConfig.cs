/*
 * An asset that picks the release or test server, separately for application updates and for the
 * game.
 */
using UnityEngine;

public class ServerConfig : ScriptableObject
{
    public ServerType ApplicationUpdateServerType;
    public ServerType GameServerType;
}
