/*
 * Flags for setting a DMO media type; TestOnly and Clear are separate bits.
 */
using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
	[Flags]
	internal enum DmoSetTypeFlags
	{
		None			= 0x0,
		TestOnly		= 0x001,
		Clear			= 0x002
	}
}
