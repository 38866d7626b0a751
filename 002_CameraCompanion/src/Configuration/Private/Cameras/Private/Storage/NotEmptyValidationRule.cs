using System.Collections.Generic;
using System.Linq;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// This rule checks that the validated value is a sequence with at least one item.
    /// </summary>
    internal class NotEmptyValidationRule : IValidationRule
    {
        /// <summary>
        /// The message comes from resources, so the text shown follows the UI culture.
        /// </summary>
        public string ErrorMessage
        {
            get { return Resources.NotEmptyValidationRule_ErrorMessage; }
        }

        public bool Validate(object value)
        {
            // Null fails here, and so does any value that is not an IEnumerable<object>. A
            // sequence of value types, such as List<int>, does not match that interface, so it
            // fails even when it has items.
            if (!(value is IEnumerable<object> values))
            {
                return false;
            }
            return values.Any();
        }
    }
}
