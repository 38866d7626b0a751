// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Contracts): failed assertions.
using System;
using System.Globalization;

namespace Telvonex.Core.Contracts
{
    public static class Asserter
    {
        public static void Fail(string format, params object[] args)
        {
            throw FailException(format, args);
        }

        public static Exception FailException(string format, params object[] args)
        {
            var message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            return new InvalidOperationException(message);
        }

        public static void Requires(bool condition, string message = null)
        {
            if (!condition)
            {
                Fail(message ?? "Assertion failed");
            }
        }
    }
}
