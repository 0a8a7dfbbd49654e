/// <summary>
/// Where a season's map background comes from: the game package (the first seasons), the asset bundle cache
/// (downloaded before) or the asset server.
/// </summary>
public enum BackgroundLoadSource
{
    AssetBundleCache,
    GamePackage,
    AssetBundleRemote
}
