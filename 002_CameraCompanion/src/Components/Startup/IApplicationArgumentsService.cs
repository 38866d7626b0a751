/*
 * Holds the application arguments as a settable sequence of strings.
 */
using System.Collections.Generic;

namespace CameraCompanion.Components.Startup
{
    public interface IApplicationArgumentsService
    {
        IEnumerable<string> ApplicationArguments { get; set; }
    }
}
