// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Net): how far a download has come.
namespace Telvonex.Web.Net
{
    public class DownloadTaskProgress
    {
        public DownloadTaskProgress(long bytesReceived, long totalBytes)
        {
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public long BytesReceived { get; private set; }

        /// <summary>The size of the whole download; 0 when unknown.</summary>
        public long TotalBytes { get; private set; }
    }
}
