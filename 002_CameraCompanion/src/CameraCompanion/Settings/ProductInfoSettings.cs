/*
 * Product-level settings taken from the running program's file: its directory, its version
 * resource, the product version string, and the company and product names. Each falls back to the
 * executing assembly when there is no entry assembly, as happens when the code is called from
 * unmanaged code. CompanyName and ProductName take a VersionInfo in their constructors, so
 * VersionInfo must be built first.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class EntryAssemblyPath : ProductSetting<string>, IEntryAssemblyPath
    {
        public EntryAssemblyPath()
            : base(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location))
        {
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "It is convenient to implement all settings in the same file")]
    internal class VersionInfo : ProductSetting<AssemblyInfo>, IVersionInfo
    {
        public VersionInfo()
            : base(
                new AssemblyInfo(
                    FileVersionInfo.GetVersionInfo(
                        (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location)))
        {
        }
    }

    internal class ProductVersion : ProductSetting<string>, IProductVersion
    {
        public ProductVersion()
            : base(
                FileVersionInfo.GetVersionInfo(
                    (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location).ProductVersion)
        {
        }
    }

    /// <summary>
    /// Implements no settings interface, so it is reachable only as the concrete type, which is how
    /// ApplicationDataPath receives it.
    /// </summary>
    internal class CompanyName : ProductSetting<string>
    {
        public CompanyName(VersionInfo versionInfo)
            : base(versionInfo.Value.CompanyName)
        {
        }
    }

    internal class ProductName : ProductSetting<string>, IProductNameSetting
    {
        public ProductName(VersionInfo versionInfo)
            : base(versionInfo.Value.ProductName)
        {
        }
    }
}
