using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private.DirectShow;

/// <summary>
///     Represents the ability to manipulate digital media.
/// </summary>
/// <remarks>
///     <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nn-mediaobj-imediaobject">IMediaObject</see>
/// </remarks>
[Guid("D8AD0F58-5494-4102-97C5-EC798E59BCF4")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface
    IMediaObject
{
    /// <summary>Retrieves the number of input and output streams on the DMO.</summary>
    /// <param name="inputStreams">Receives the number of input streams.</param>
    /// <param name="outputStreams">Receives the number of output streams.</param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getstreamcount">
    ///             IMediaObject::GetStreamCount
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetStreamCount(
            out int inputStreams,
            out int outputStreams);

    /// <summary>Gets information about an input stream.</summary>
    /// <param name="inputStreamIndex">Input stream index.</param>
    /// <param name="inputStreamInfoFlags">Receives a bitwise combination of zero or more flags from the <see cref="DmoInputStreamInfoFlags" /> enumeration.</param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getinputstreaminfo">
    ///             IMediaObject::GetInputStreamInfo
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetInputStreamInfo(
            int inputStreamIndex,
            out DmoInputStreamInfoFlags inputStreamInfoFlags);

    /// <summary>Gets information about an output stream.</summary>
    /// <param name="outputStreamIndex">Output stream index.</param>
    /// <param name="outputStreamInfoFlags">Receives a bitwise combination of zero or more flags from the <see cref="DmoOutputStreamInfoFlags" /> enumeration.</param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getoutputstreaminfo">
    ///             IMediaObject::GetOutputStreamInfo
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetOutputStreamInfo(
            int outputStreamIndex,
            out DmoOutputStreamInfoFlags outputStreamInfoFlags);

    /// <summary>Gets an acceptable input type for the specified input stream.</summary>
    /// <param name="inputStreamIndex">Input stream on which to query for media types.</param>
    /// <param name="typeIndex">
    ///     Index of the input type to retrieve. To enumerate all of the preferred input types, set this
    ///     parameter to zero (0) and increment the value until no more items are returned.
    /// </param>
    /// <param name="inputType">
    ///     Receives an <see cref="AmMediaType" /> structure pointer. The caller must pass a valid address
    ///     (not NULL). The method might return a valid media type even if the method fails. However, the caller is responsible
    ///     for freeing the structure.
    /// </param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getinputtype">
    ///             IMediaObject::GetInputType
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetInputType(
            int inputStreamIndex,
            int typeIndex,
            [Out] AmMediaType inputType);

    /// <summary>Gets an acceptable output type for the specified output stream.</summary>
    /// <param name="outputStreamIndex">Output stream on which to query for media types.</param>
    /// <param name="typeIndex">
    ///     Index of the output type to retrieve. To enumerate all of the preferred output types, set this
    ///     parameter to zero (0) and increment the value until no more items are returned.
    /// </param>
    /// <param name="outputType">
    ///     Receives an <see cref="AmMediaType" /> structure pointer. The caller must pass a valid address
    ///     (not NULL). The method might return a valid media type even if the method fails. However, the caller is responsible
    ///     for freeing the structure.
    /// </param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getoutputtype">
    ///             IMediaObject::GetOutputType
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetOutputType(
            int outputStreamIndex,
            int typeIndex,
            [Out] AmMediaType outputType);

    /// <summary>Attempts to set the media type for the specified input stream on the DMO.</summary>
    /// <param name="inputStreamIndex">Input stream for which to set the media type.</param>
    /// <param name="inputType">
    ///     An <see href="https://docs.microsoft.com/en-us/windows/desktop/api/mediaobj/ns-mediaobj-dmo_media_type">
    ///         AmMediaType
    ///     </see>
    ///     structure that specifies the media type to set. To clear the type that has been set for this stream,
    ///     specify <c>null</c>.
    /// </param>
    /// <param name="setTypeFlags">
    ///     A bitwise combination of zero or more flags from the <see cref="DmoSetTypeFlags" /> enumeration. Use
    ///     these flags to test an input type, clear the input type, or both test the type and clear the input type.
    /// </param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-setinputtype">
    ///             IMediaObject::SetInputType
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        SetInputType(
            int inputStreamIndex,
            [In] [MarshalAs(UnmanagedType.LPStruct)]
            AmMediaType inputType,
            DmoSetTypeFlags setTypeFlags);

    /// <summary>Sets the media type for the specified output stream.</summary>
    /// <param name="outputStreamIndex">Output stream for which to set the media type.</param>
    /// <param name="outputType">
    ///     An <see cref="AmMediaType" /> structure that specifies the media type to set. To clear the type that has been
    ///     set for this stream, specify NULL.
    /// </param>
    /// <param name="setTypeFlags">
    ///     A bitwise combination of zero or more flags from the <see cref="DmoSetTypeFlags" /> enumeration. Use
    ///     these flags to test an output type, clear the output type, or both test the type and clear the output type.
    /// </param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-setoutputtype">
    ///             IMediaObject::SetOutputType
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        SetOutputType(
            int outputStreamIndex,
            [In] [MarshalAs(UnmanagedType.LPStruct)]
            AmMediaType outputType,
            DmoSetTypeFlags setTypeFlags);

    /// <summary>Gets the media type that is currently set for the specified input stream.</summary>
    /// <param name="inputStreamIndex">Input stream for which to get the media type.</param>
    /// <param name="inputType">Receives an <see cref="AmMediaType" /> structure.</param>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getinputcurrenttype">
    ///             IMediaObject::GetInputCurrentType
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetInputCurrentType(
            int inputStreamIndex,
            [Out] AmMediaType inputType);

    /// <summary>Gets the media type that is currently set for the specified output stream.</summary>
    /// <param name="outputStreamIndex">Output stream for which to get the media type.</param>
    /// <param name="outputType">Receives an <see cref="AmMediaType" /> structure.</param>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getoutputcurrenttype">IMediaObject::GetOutputCurrentType</see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetOutputCurrentType(
            int outputStreamIndex,
            [Out] AmMediaType outputType);

    /// <summary>Gets the minimum/maximum buffer size that the DMO requires/generates for the specified input stream.</summary>
    /// <param name="inputStreamIndex">Input stream for which to get buffer-size information.</param>
    /// <param name="size">Receives the minimum buffer size, in bytes, that the DMO requires for the specified input stream.</param>
    /// <param name="maxLookahead">
    ///     Receives the maximum number of bytes that the DMO might need to look ahead on input before it can
    ///     produce output.
    /// </param>
    /// <param name="alignment">Receives the required buffer alignment, in bytes. This minimum can be exceeded if needed, but it must be a multiple of <paramref name="alignment" />.</param>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getinputsizeinfo">
    ///             IMediaObject::GetInputSizeInfo
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetInputSizeInfo(
            int inputStreamIndex,
            out int size,
            out int maxLookahead,
            out int alignment);

    /// <summary>Gets the minimum buffer size that the DMO generates for the specified output stream.</summary>
    /// <param name="outputStreamIndex">Output stream for which to get buffer size information.</param>
    /// <param name="size">
    ///     Receives the minimum buffer size, in bytes, that the DMO generates for the specified output stream if the buffer
    ///     processes data.
    /// </param>
    /// <param name="alignment">Receives the required buffer alignment, in bytes. This minimum can be exceeded if needed, but it must be a multiple of <paramref name="alignment" />.</param>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getoutputsizeinfo">
    ///             IMediaObject::GetOutputSizeInfo
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetOutputSizeInfo(
            int outputStreamIndex,
            out int size,
            out int alignment);

    /// <summary>Gets the maximum amount of time that the DMO holds input without generating output.</summary>
    /// <param name="inputStreamIndex">Input stream for which to get the maximum latency.</param>
    /// <param name="maxLatency">
    ///     Receives the maximum amount of time, in 100-nanosecond (nsecs) units, that the DMO might hold input data without
    ///     producing output.
    /// </param>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getinputmaxlatency">
    ///             IMediaObject::GetInputMaxLatency
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetInputMaxLatency(int inputStreamIndex, out long maxLatency);

    /// <summary>Sets the maximum amount of time that the DMO holds input without generating output.</summary>
    /// <param name="inputStreamIndex">Input stream for which to set the maximum latency.</param>
    /// <param name="maxLatency">
    ///     Amount of time, in 100-nanosecond (nsecs) units, that the DMO is allowed to hold input data without producing
    ///     output.
    /// </param>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-setinputmaxlatency">
    ///             IMediaObject::SetInputMaxLatency
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        SetInputMaxLatency(int inputStreamIndex, long maxLatency);

    /// <summary>Flushes the data on all input and output streams on the DMO.</summary>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-flush">
    ///             IMediaObject::Flush
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        Flush();

    /// <summary>Signals a discontinuity on the specified input stream.</summary>
    /// <param name="inputStreamIndex">Input stream on which the discontinuity occurred.</param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-discontinuity">
    ///             IMediaObject::Discontinuity
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        Discontinuity(int inputStreamIndex);

    /// <summary>Enables the DMO to allocate or prepare its own streaming resources.</summary>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-allocatestreamingresources">
    ///             IMediaObject::AllocateStreamingResources
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        AllocateStreamingResources();

    /// <summary>Enables the DMO to free its own reserved streaming resources.</summary>
    /// <remarks>
    ///     <para>
    ///         <see
    ///             href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-freestreamingresources">
    ///             IMediaObject::FreeStreamingResources
    ///         </see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        FreeStreamingResources();

    /// <summary>Gets status information about an input stream.</summary>
    /// <param name="inputStreamIndex">Input stream index.</param>
    /// <param name="inputStatusFlags">
    ///     Receives 0 or more values from the <see cref="DmoInputStatusFlags" /> enumeration, combined
    ///     using a bitwise OR.
    /// </param>
    /// <remarks>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-getinputstatus">
    ///             IMediaObject::GetInputStatus
    ///         </see>
    ///     </para>
    ///     <para>
    ///         <see href="https://docs.microsoft.com/en-us/windows/win32/medfound/dmo-input-status">IMediaObject::GetInputStatus</see>
    ///     </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        GetInputStatus(int inputStreamIndex, out DmoInputStatusFlags inputStatusFlags);

    /// <summary>
    /// Delivers a buffer to the specified input stream on the DMO. To get information about the buffer's size and
    /// alignment requirements, call the IMediaObject::GetInputSizeInfo method.
    /// </summary>
    /// <param name="inputStreamIndex">Input stream on which to receive the buffer.</param>
    /// <param name="inputBuffer">An <see cref="IMediaBuffer" /> interface pointer that represents the input buffer.</param>
    /// <param name="inputBufferFlags">A bitwise combination of zero or more values from the <see cref="DmoInputDataBufferFlags" /> enumeration.</param>
    /// <param name="timestamp">
    /// The time that is associated with the beginning of the data in the buffer, in 100-nanosecond units.
    /// </param>
    /// <param name="timelength">
    /// The duration of the data in the buffer, in 100-nanosecond units. If the duration is unknown, specify 0.
    /// </param>
    /// <remarks>
    /// <para>
    /// <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-processinput">IMediaObject::ProcessInput Method</see>
    /// </para>
    /// <para>
    /// The method returns DMO_E_NOTACCEPTING if the DMO does not accept more input on the
    /// specified stream at this time
    /// </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        ProcessInput(
            int inputStreamIndex, 
            IMediaBuffer inputBuffer,
            DmoInputDataBufferFlags inputBufferFlags, 
            long timestamp,
            long timelength);

    /// <summary>
    /// Processes the input data and returns some portion of the remaining output data. The DMO will fill up as many
    /// buffers as it can with the remaining output data (potentially more than one buffer per stream). Every time that
    /// a single buffer is filled, the method returns and sets the DMO_OUTPUT_DATA_BUFFERF_INCOMPLETE
    /// bit. To obtain all of the remaining output data, call this method repeatedly until the incomplete bit is no
    /// longer set and nothing is returned in <paramref name="outputBuffers" />.
    /// </summary>
    /// <param name="outputFlags">
    /// A bitwise combination of zero or more values from the <see cref="DmoProcessOutputFlags" />
    /// enumeration.
    /// </param>
    /// <param name="outputBufferCount">Number of elements in the <paramref name="outputBuffers" /> array.</param>
    /// <param name="outputBuffers">
    /// An array of <see cref="DmoOutputDataBuffer" /> structures. On input, this array specifies
    /// the output streams that the client wants to fill. On output, it contains the same number of elements, which will contain output
    /// as well as the associated status and time stamps.
    /// </param>
    /// <param name="status">
    /// Reserved; receives zero.
    /// </param>
    /// <remarks>
    /// <para>
    /// <see href="https://docs.microsoft.com/en-us/windows/win32/api/mediaobj/nf-mediaobj-imediaobject-processoutput">IMediaObject::ProcessOutput Method</see>
    /// </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        ProcessOutput(
            DmoProcessOutputFlags outputFlags,
            int outputBufferCount,
            [In]
            [Out]
            [MarshalAs
                (
                    UnmanagedType.LPArray,
                    SizeParamIndex = 1)]
            DmoOutputDataBuffer
                [] outputBuffers,
            out int status);

    /// <summary>
    /// Provides a single lock for an input stream and an output stream. Use the DMO_INPUT_STATUSF_ACCEPT_DATA flag
    /// in conjunction with this lock to block a calling thread until all the data passed into IMediaObject::ProcessInput
    /// is processed.
    /// </summary>
    /// <param name="acquireLock">A Boolean value indicating whether to obtain or release a lock</param>
    /// <remarks>
    /// <para>
    /// <see href="https://docs.microsoft.com/en-us/windows/desktop/api/mediaobj/nf-mediaobj-imediaobject-lock">IMediaObject::Lock</see>
    /// </para>
    /// </remarks>
    [PreserveSig]
    [MustUseReturnValue]
    int
        Lock([MarshalAs(UnmanagedType.Bool)]
            bool acquireLock);
}
