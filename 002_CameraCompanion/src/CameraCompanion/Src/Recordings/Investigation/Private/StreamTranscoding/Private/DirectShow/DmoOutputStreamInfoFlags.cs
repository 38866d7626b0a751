/*
 * Bit flags that describe a DMO output stream. Each named value is one bit, so the flags can be
 * combined and tested with bitwise operators.
 */
using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
	[Flags]
	internal enum DmoOutputStreamInfoFlags
	{
		None						= 0x00000000,
		WholeSamples				= 0x00000001,
		SingleSamplePerBuffer		= 0x00000002,
		FixedSampleSize				= 0x00000004,
		Discardable					= 0x00000008,
		Optional					= 0x00000010
	}
}
