/*
 * Holds a settable sequence of argument strings for other components to read; the class carries
 * SingleInstance.
 */
using System.Collections.Generic;
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Components.Startup
{
    [SingleInstance]
    public class ApplicationArgumentsService : IApplicationArgumentsService
    {
        public IEnumerable<string> ApplicationArguments { get; set; }
    }
}
