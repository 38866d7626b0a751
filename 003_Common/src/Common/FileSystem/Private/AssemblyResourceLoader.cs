/*
 * Finds an embedded resource in the assembly containing this code by matching the end of its
 * manifest name case-insensitively, returning its stream or null.
 */
using System.IO;
using System.Linq;
using System.Reflection;
namespace Common.FileSystem.Private
{

    using Telvonex.Core.Contracts;

    using JetBrains.Annotations;

    /// <summary>
    /// Responsible for loading resources that are embedded in the currently executing assembly.
    /// </summary>
    internal class AssemblyResourceLoader : IAssemblyResourceLoader
    {
        public Stream GetResourceStreamFromName([NotNull] string resourceName)
        {
            Parameter.RequiresNotNull(resourceName);

            // Any name ending in the text matches: "logo.png" matches both "App.Res.logo.png" and
            // "App.Res.applogo.png", and the first in array order wins.
            var manifestResourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames()
                .FirstOrDefault(resource => resource.EndsWith(resourceName, global::System.StringComparison.OrdinalIgnoreCase));
            if (manifestResourceName == null)
            {
                return null;
            }

            return Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceName);
        }
    }
}
