using System.Diagnostics;

namespace Common.Settings
{
    public class AssemblyInfo
    {
        public AssemblyInfo(FileVersionInfo fileVersionInfo)
        {
            CompanyName = fileVersionInfo.CompanyName;
            ProductName = fileVersionInfo.ProductName;
            ProductVersion = fileVersionInfo.ProductVersion;
            LegalCopyright = fileVersionInfo.LegalCopyright;
        }

        public string CompanyName { get; private set; }

        public string ProductName { get; private set; }

        public string ProductVersion { get; private set; }

        public string LegalCopyright { get; private set; }
    }
}
