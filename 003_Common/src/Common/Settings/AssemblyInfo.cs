using System;
using System.Diagnostics;

namespace Common.Settings
{
    public class AssemblyInfo
    {
        public AssemblyInfo(FileVersionInfo fileVersionInfo)
        {
            CompanyName = fileVersionInfo.CompanyName;
            ProductName = fileVersionInfo.ProductName;
            ProductVersion = new Version(fileVersionInfo.ProductMajorPart, fileVersionInfo.ProductMinorPart,
                fileVersionInfo.ProductBuildPart, fileVersionInfo.ProductPrivatePart);
            LegalCopyright = fileVersionInfo.LegalCopyright;
        }

        public string CompanyName { get; private set; }

        public string ProductName { get; private set; }

        public Version ProductVersion { get; private set; }

        public string LegalCopyright { get; private set; }
    }
}
