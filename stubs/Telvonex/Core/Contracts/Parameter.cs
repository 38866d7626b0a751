// Stand-in for the maker's library Telvonex.Core (Telvonex.Core.Contracts): argument checks.
using System;
using System.Globalization;

namespace Telvonex.Core.Contracts
{
    public static class Parameter
    {
        public static void Requires(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new ArgumentException(message ?? "Precondition failed");
            }
        }

        public static void Requires(bool condition, string messageFormat, params object[] args)
        {
            if (!condition)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, messageFormat, args));
            }
        }

        public static void RequiresNotNull(object value, string parameterName = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void RequiresNotNullOrWhiteSpace(string value, string parameterName = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value is empty", parameterName);
            }
        }
    }
}

namespace Telvonex.Core.Contracts
{
    public static class ParameterExtensions
    {
        public static void RequiresNotNull(this object value, string parameterName = null)
        {
            Parameter.RequiresNotNull(value, parameterName);
        }
    }
}
