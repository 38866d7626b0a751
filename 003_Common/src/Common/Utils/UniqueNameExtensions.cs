using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Common.Utils
{
    /// <summary>
    /// Picks a name that is not taken yet, as Windows names a copy: "name", else "name (2)", "name (3)"...
    /// </summary>
    public static class UniqueNameExtensions
    {
        public static string GetUniqueName(this IEnumerable<string> existingNames, string name)
        {
            var taken = new HashSet<string>(existingNames ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            if (!taken.Contains(name))
            {
                return name;
            }

            for (var number = 2; ; number++)
            {
                var candidate = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", name, number);
                if (!taken.Contains(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
