using System.IO;
namespace Common.FileSystem
{

    using JetBrains.Annotations;

    /// <summary>
    /// Interface for a utility to load assembly resources.
    /// </summary>
    public interface IAssemblyResourceLoader
    {
        /// <summary>
        /// Gets a resource stream from the currently executing assembly, based on the specified resource name.
        /// </summary>
        /// <param name="resourceName">
        /// The name of the resource in the currently executing assembly.
        /// </param>
        /// <returns>
        /// Returns a <see cref="Stream"/> from the resource name handle, null if not found.
        /// </returns>
        [CanBeNull]
        Stream GetResourceStreamFromName([NotNull] string resourceName);
    }
}
