/*
 * Declares the COM media buffer used by DMO transcoding, which gives the buffer's length, its
 * maximum length and its data pointer.
 */
namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// An IUnknown-based COM import. The method order must stay as declared, because calls go
    /// through the native vtable.
    /// </summary>
    [ComImport, Guid("59EFF8B9-938C-4A26-82F2-95CB84CDC837"), SuppressUnmanagedCodeSecurity,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    internal interface IMediaBuffer
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it.
        /// </summary>
        [PreserveSig]
        int SetLength(int length);

        [PreserveSig]
        int GetMaxLength(out int maxLengthParameter);

        [PreserveSig]
        int GetBufferAndLength(out IntPtr buffer, out int length);
    }
}
