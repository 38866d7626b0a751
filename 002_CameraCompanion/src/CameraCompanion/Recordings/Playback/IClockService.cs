/*
 * Playback clock with a current Position and a Tick event. It has calls to move the position,
 * update the tick, and start accepting tick updates.
 */
using System;

namespace CameraCompanion.Recordings.Playback;

public interface IClockService
{
    event EventHandler<TickEventArgs> Tick;

    DateTime Position { get; }

    void MoveToPosition(DateTime newPosition);
    void UpdateTick(DateTime updatedPosition);
    void StartAcceptTickUpdates();
}
