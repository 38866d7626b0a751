// Stand-in for the maker's library LantaRia (DirectShow video element): an error event of the video graph.
using System;

namespace LantaRia
{
    public class GraphErrorArgs : EventArgs
    {
        public GraphErrorArgs(GraphEventCode eventCode, int errorCode)
        {
            this.EventCode = eventCode;
            this.ErrorCode = errorCode;
        }

        public GraphEventCode EventCode { get; }

        // The HRESULT that the graph reports.
        public int ErrorCode { get; }
    }
}
