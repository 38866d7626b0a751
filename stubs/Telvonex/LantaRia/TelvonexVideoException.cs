// Stand-in for the maker's library LantaRia (DirectShow video element): the error of opening a video; HResult holds the DirectShow or COM error code.
using System;

namespace LantaRia
{
    public class TelvonexVideoException : Exception
    {
        public TelvonexVideoException(string message, int errorCode)
            : base(message)
        {
            this.HResult = errorCode;
        }
    }
}
