using System.Collections.Generic;
using Telvonex.Core.DependencyInjection;
using CameraCompanion.Components.Startup;

namespace CameraCompanion.ApplicationStartup.Private
{
    /// <inheritdoc />
    [SingleInstance]
    internal class ApplicationArgumentsService : IApplicationArgumentsService
    {
        /// <inheritdoc />
        public IEnumerable<string> ApplicationArguments { get; set; }
    }
}
