/*
 * Bit flags that describe a DMO input stream. Each value is a separate power of two, so the flags
 * combine with bitwise OR.
 */
using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
	[Flags]
	internal enum DmoInputStreamInfoFlags
	{
		None						= 0x0000,
		WholeSamples				= 0x0001,
		SingleSamplePerBuffer		= 0x0002,
		FixedSampleSize				= 0x0004,
		HoldsBuffers				= 0x0008
	}
}
