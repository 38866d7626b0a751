namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Class StorageSizeFormatter.
    /// Implements the <see cref="IStorageSizeFormatter" />
    /// </summary>
    /// <seealso cref="IStorageSizeFormatter" />
    public class StorageSizeFormatter : IStorageSizeFormatter
    {
        private readonly string[] sizeUnits = { "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Formats the specified size in kilobytes.
        /// </summary>
        /// <param name="sizeInKilobytes">The size in KB to format.</param>
        /// <returns>System.String.</returns>
        /// <remarks>
        /// The size is divided by thousand until it is smaller than 500 or the largest unit is reached.
        /// One decimal will be displayed if after dividing the size is less than ten.
        /// The unit is represented by the KB, MB, GB or TB.
        /// </remarks>
        public string Format(long sizeInKilobytes)
        {
            double format = sizeInKilobytes;

            // The last unit is left out of the loop, so TB has no upper limit and larger sizes
            // stay in TB.
            foreach (var sizeUnit in this.sizeUnits.Take(this.sizeUnits.Length - 1))
            {
                // Inputs below 500, including negative ones, stay in KB.
                if (format < 500)
                {
                    return FormatSize(format, sizeUnit);
                }

                // Example: 1,234,567 KB becomes 1234.567 MB and then 1.234567 GB, which is shown
                // as "1.2 GB".
                format /= 1000;
            }

            return FormatSize(format, this.sizeUnits.Last());
        }

        private static string FormatSize(double size, string unit)
        {
            // Values under ten keep one decimal place. For example, 750 KB becomes 0.75 MB and is
            // shown as "0.8 MB". The separator follows the current culture.
            string fmt = size < 10 ? "{0:F1} {1}" : "{0:F0} {1}";
            return string.Format(CultureInfo.CurrentCulture, fmt, size, unit);
        }
    }
}
