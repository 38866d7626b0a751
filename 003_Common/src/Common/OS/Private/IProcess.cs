/*
 * Internal contract that starts a process from a ProcessStartInfo.
 */
using System.Diagnostics;

namespace Common.OS.Private
{
    internal interface IProcess
    {
        void Start(ProcessStartInfo startInfo);
    }
}
