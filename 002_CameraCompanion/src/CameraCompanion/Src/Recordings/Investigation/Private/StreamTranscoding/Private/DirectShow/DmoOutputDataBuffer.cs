using System;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Security;
	using Telvonex.MediaStreaming;

	/// <summary>
	/// For media that use a variable frame rate, Incomplete is typically set only for the first sample in a frame
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	internal struct DmoOutputDataBuffer
	{
		/// <summary>
		/// Field order and packing must match the native DMO output buffer struct. The DMO writes
		/// output into this COM buffer.
		/// </summary>
		[MarshalAs(UnmanagedType.Interface)]
		public IMediaBuffer buffer;

		public DmoOutputDataBufferFlags status;
		/// <summary>
		/// Valid only when status has Time or TimeLength. Values are in 100-nanosecond units.
		/// </summary>
		public Int64 timestamp;
		public Int64 timelength;
	}

	[Flags]
	internal enum DmoOutputDataBufferFlags
	{
		None						= 0x00000000,
		SyncPoint					= 0x00000001,
		Time						= 0x00000002,
		TimeLength					= 0x00000004,
		InComplete					= 0x01000000
	}
}
