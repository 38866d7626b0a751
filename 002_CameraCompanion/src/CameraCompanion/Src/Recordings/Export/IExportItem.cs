/*
 * One camera entry in an export. It raises ExportStateChanged and exposes the camera, the camera's
 * name and an exporting flag.
 */
using System;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Export
{
    internal interface IExportItem
    {
        event EventHandler<EventArgs> ExportStateChanged;

        Camera Camera { get; set; }
        string CameraName { get; }

        bool IsExporting { get; set; }
    }
}
