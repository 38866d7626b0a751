/*
 * Tray icon lifetime: ApplicationService calls Init at start and Hide at stop.
 */
using System;

namespace CameraCompanion.Components.ApplicationWindow
{

    public interface ITrayIconService : IDisposable
    {
        void Init();
        void Hide();            
    }
}
