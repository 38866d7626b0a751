/*
 * Input status flags; AcceptData is the single non-zero flag defined.
 */
using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    [Flags]
    internal enum DmoInputStatusFlags
    {
        None = 0x0000,
        AcceptData = 0x0001
    }
}
