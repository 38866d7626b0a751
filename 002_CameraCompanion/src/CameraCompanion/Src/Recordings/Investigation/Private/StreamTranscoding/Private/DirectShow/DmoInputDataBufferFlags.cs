using System;
using System.Runtime.CompilerServices;
using System.Security;
using Telvonex.MediaStreaming;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    /// <summary>
    /// Dmo Input Buffers are the same as Output Buffer except Incomplete flag is removed
    /// </summary>
    [Flags]
	internal enum DmoInputDataBufferFlags	
	{
		/// <summary>
		/// Bit values follow the DMO input buffer flags. Time and TimeLength mark the timestamp and
		/// duration as valid.
		/// </summary>
		None						= 0x00000000,
		SyncPoint					= 0x00000001,
		Time						= 0x00000002,
		TimeLength					= 0x00000004,
		
	}
}
