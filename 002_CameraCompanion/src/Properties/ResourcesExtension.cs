using System;

namespace CameraCompanion.Properties
{
    /// <summary>
    /// Fills in the values of a text of the resources for the user's culture.
    /// </summary>
    internal static class ResourcesExtension
    {
        public static string FormatUI(string resource, params object[] values)
        {
            return resource.FormatUI(values);
        }
    }
}
