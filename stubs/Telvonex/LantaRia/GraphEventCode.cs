// Stand-in for the maker's library LantaRia (DirectShow video element): DirectShow graph event codes (EC_*).
namespace LantaRia
{
    public enum GraphEventCode
    {
        Complete = 0x01,
        ErrorAbort = 0x03,
        StreamError = 0x06,
        BufferingData = 0x11,
        StateChange = 0x32,
    }
}
