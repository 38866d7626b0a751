// Stand-in for the maker's library Telvonex.Vapix: turns on lenient HTTP header parsing where the runtime has a switch for it.
using System;
using System.Net;
using System.Reflection;
using Telvonex.Core.Logging;

namespace Telvonex.Vapix
{
    public class UnsafeHeaderService : IUnsafeHeaderService
    {
        public void Start()
        {
            // .NET Framework keeps the switch (<httpWebRequest useUnsafeHeaderParsing="true"/>) in an internal
            // settings section; .NET (Core) has no such section and accepts such response headers without validation.
            var sectionType = typeof(HttpWebRequest).Assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
            if (sectionType == null)
            {
                Log.Info("Unsafe header parsing: .NET {0} has no switch for it and reads response headers leniently", Environment.Version);
                return;
            }

            var sectionProperty = sectionType.GetProperty("Section", BindingFlags.Static | BindingFlags.NonPublic);
            var section = sectionProperty != null ? sectionProperty.GetValue(null, null) : null;
            var field = sectionType.GetField("useUnsafeHeaderParsing", BindingFlags.Instance | BindingFlags.NonPublic);
            if (section == null || field == null)
            {
                Log.Warn("Unsafe header parsing could not be enabled: the settings section has no such switch");
                return;
            }

            field.SetValue(section, true);
            Log.Info("Unsafe header parsing enabled");
        }
    }
}
