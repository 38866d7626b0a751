/*
 * A product setting holding a Version, given a type of its own.
 */
using System;
using Common.Settings;

namespace Common.OS
{
    public interface IOSVersion : IProductSetting<Version>
    {
    }
}
