/*
 * Evaluates a text expression, passed as the converter parameter, over one or more bound values
 * and casts the result to the binding's target type. The single-value Convert wraps its value in
 * an array and uses the multi-value path. Parse caches each parsed expression by its text in this
 * instance's dictionary, so repeated conversions with the same parameter parse it only once.
 * ProvideValue returns the instance itself so it can be written as a markup extension, and
 * ConvertBack is not supported in either form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Telvonex.Core.Contracts;
using CameraCompanion.Common.UI.Converters.MathConverters.Private;

namespace CameraCompanion.Common.UI.Converters.MathConverters
{
    internal class MathConverter : MarkupExtension, IValueConverter, IMultiValueConverter
    {
        private readonly Dictionary<string, IExpression> storedExpressions = new Dictionary<string, IExpression>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Convert(new[] { value }, targetType, parameter, culture);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter throws here, before any parsing.
            Parameter.RequiresNotNull(parameter, "parameter");

            var result = this.Parse(parameter.ToString()).Eval(values);
            // Target types must match exactly: decimal, string, int, double or long. Any other
            // type, including nullable types and object, reaches the ArgumentException below.
            if (targetType == typeof(decimal))
            {
                return result;
            }

            if (targetType == typeof(string))
            {
                // The string is formatted with the binding's culture, not the invariant culture.
                return result.ToString(culture);
            }

            if (targetType == typeof(int))
            {
                return (int)result;
            }

            if (targetType == typeof(double))
            {
                return (double)result;
            }

            if (targetType == typeof(long))
            {
                return (long)result;
            }

            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unsupported target type {0}", targetType.FullName));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        private IExpression Parse(string text)
        {
            IExpression expr;
            // The cache key is the exact parameter text, so two texts that differ only in spacing
            // are parsed and stored separately.
            if (!this.storedExpressions.TryGetValue(text, out expr))
            {
                expr = new Parser().Parse(text);
                this.storedExpressions[text] = expr;
            }

            return expr;
        }
    }
}
