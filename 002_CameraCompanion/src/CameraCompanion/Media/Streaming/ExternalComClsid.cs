using System;


namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Holder class for various external COM GUIDs. See the MSDN documentation for these COM objects to get details about the filters and e.g. their
    /// property pages to access inner configuration parameters.
    /// </summary>
    public static class ExternalComClsid
    {
        /// <summary>The Audio Codecs component is an implementation of the AAC decoder filter.</summary>
        public static readonly Guid AacDecoder = new Guid("ba7a56eb-d1b9-443b-96e9-086532a378f1");

        /// <summary>The Mjpeg Decoder filter takes a MJPEG stream and converts the encoded data into decoded data (RGB data).</summary>
        public static readonly Guid MjpegDecoder = new Guid("29020fe0-3833-4be2-a7f0-42841d4b45f0");

        /// <summary>The MPEG-4 Decoder filter takes an MPEG-4 stream and converts the compressed data into decoded data (RGB or Y, U, and V).</summary>
        public static readonly Guid Mpeg4Decoder = new Guid("c32fe9f1-a857-48b0-b7bf-065b5792f28d");

        /// <summary>The H264 Decoder filter takes an H264 stream and converts the compressed data into decoded data (RGB or Y, U, and V).</summary>
        public static readonly Guid H264Decoder = new Guid("7340F0E4-AEDA-47C6-8971-9DB314030BD7");

        /// <summary>The source filter of the Telvonex Multimedia framework.</summary>
        public static readonly Guid TelvonexSrcFilter = new Guid("CE19EA22-CD5A-427C-8B57-F0FA91D6DBB8");

        /// <summary> The Audio Codecs component is an implementation of the AAC decoder, the G.726 audio codec, and the G.729 audio codec.</summary>
        public static readonly Guid AudioComponent = new Guid("53D71A20-15BA-4884-A778-07A75F6049F4");

        /// <summary>Writes all incoming frames to a file and uses a timer to derive frame rate.</summary>
        public static readonly Guid TelvonexFileWriter = new Guid("FFBCF410-CF16-4391-AB6C-B5613061EDA8");
    }
}
