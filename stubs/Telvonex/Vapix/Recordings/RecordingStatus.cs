// Stand-in for the maker's library Telvonex.Vapix: the status a camera gives a recording in its recording list.
namespace Telvonex.Vapix.Recordings
{
    public enum RecordingStatus
    {
        Unknown,
        Ok,
        Recording,
        PartialFault,
        Fault
    }
}
