/*
 * Contract that builds a POSIX string from a TimeZoneInfo and a DateTime, and checks a POSIX
 * value's id as a bool.
 */
using System;

namespace Common.System
{
    public interface IPosixTimeConverter
    {
        string CreatePosixString(TimeZoneInfo timeZoneInfo, DateTime time);

        bool HasCorrectId(string posixValue);
    }
}
