/*
 * Options for processing DMO output; None is the zero default.
 */
using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
	[Flags]
	internal enum DmoProcessOutputFlags
	{
		None = 0x0,
		DiscardWhenNoBuffer = 0x1
	}
}
