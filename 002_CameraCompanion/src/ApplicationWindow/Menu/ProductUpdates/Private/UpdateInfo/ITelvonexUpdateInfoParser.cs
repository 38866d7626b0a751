namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private.UpdateInfo
{
    /// <summary>
    /// Reads the update information XML that the update server answers with.
    /// </summary>
    internal interface ITelvonexUpdateInfoParser
    {
        /// <exception cref="System.FormatException">The XML is not update information.</exception>
        TelvonexUpdateInfo Parse(string updateInfoXml);
    }
}
