/*
 * Holds two internal constant web addresses: a bare host name and a product page link.
 */
namespace CameraCompanion.Settings
{
    internal static class ProductConstants
    {
        internal const string TelvonexUrl = "www.vendor.example";
        internal const string ProductUrl = "http://www.vendor.example/r/?keyword=productpage";
    }
}
