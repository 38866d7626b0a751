/*
 * Queries the name and device id of each video controller and numbers them from zero in the order
 * the query returns them.
 */
using System.Collections.Generic;
using System.Management;

namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards.Private
{
    /// <summary>
    /// Lists the computer's video controllers through Windows Management Instrumentation (Win32_VideoController).
    /// </summary>
    internal class VideoControllerSearcher : IVideoControllerSearcher
    {
        public IEnumerable<VideoController> ListControllers()
        {
            // Results are copied into this list before the using block disposes the searcher.
            var controllers = new List<VideoController>();
            using (var searcher = new ManagementObjectSearcher("SELECT Name, PNPDeviceID FROM Win32_VideoController"))
            {
                uint index = 0;
                foreach (var controller in searcher.Get())
                {
                    controllers.Add(new VideoController(index++, (string)controller["Name"], (string)controller["PNPDeviceID"]));
                }
            }

            return controllers;
        }
    }
}
