// Stand-in for the AssetBundle Manager (AssetBundles.AssetBundleManager): there are no asset bundles
// to download here, so no download error is ever shown.
namespace AssetBundles
{
    /// <summary>
    /// Loads asset bundles.
    /// </summary>
    public class AssetBundleManager
    {
        /// <summary>
        /// True while a download error is shown; stays false.
        /// </summary>
        public static bool showingError;
    }
}
