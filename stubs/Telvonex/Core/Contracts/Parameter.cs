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

        /// <summary>The check of a value named by an expression (() =&gt; value), which gives the name.</summary>
        public static void RequiresNotNull<T>(T value, System.Linq.Expressions.Expression<Func<T>> name)
        {
            RequiresNotNull(value, NameOf(name));
        }

        public static void RequiresNotNullOrWhiteSpace(string value, System.Linq.Expressions.Expression<Func<string>> name)
        {
            RequiresNotNullOrWhiteSpace(value, NameOf(name));
        }

        public static void Requires<T>(bool condition, System.Linq.Expressions.Expression<Func<T>> name)
        {
            Requires(condition, "Precondition on " + NameOf(name) + " failed");
        }

        /// <summary>The check of a value named by a lambda of one ignored argument (_ =&gt; value), which gives the name.</summary>
        public static void RequiresNotNull<T>(T value, System.Linq.Expressions.Expression<Func<object, T>> name)
        {
            var member = name.Body as System.Linq.Expressions.MemberExpression;
            RequiresNotNull(value, member != null ? member.Member.Name : name.Body.ToString());
        }

        /// <summary>The check of a condition whose message a lambda of one ignored argument (_ =&gt; "message") gives.</summary>
        public static void Requires(bool condition, Func<object, string> message)
        {
            if (!condition)
            {
                Requires(false, message(null));
            }
        }

        private static string NameOf<T>(System.Linq.Expressions.Expression<Func<T>> name)
        {
            var member = name.Body as System.Linq.Expressions.MemberExpression;
            return member != null ? member.Member.Name : name.Body.ToString();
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
