/// <summary>
/// Three places a background can load from: asset bundle cache, game package or remote bundle.
/// </summary>
public enum BackgroundLoadSource
{
    AssetBundleCache,
    GamePackage,
    AssetBundleRemote
}
