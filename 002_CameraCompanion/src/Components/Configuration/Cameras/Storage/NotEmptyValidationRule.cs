/*
 * Validation rule that passes only when the value is a non-empty sequence, reporting a localized
 * message otherwise.
 */
namespace CameraCompanion.Components.Configuration.Cameras.Storage
{
    using Telvonex.UI.Mvvm.Validation;
    using Properties;
    using System.Collections.Generic;
    using System.Linq;

    public class NotEmptyValidationRule : IValidationRule
    {
        public string ErrorMessage
        {
            get
            {
                return Resources.NotEmptyValidationRule_ErrorMessage;
            }
        }

        public bool Validate(object value)
        {
            // Null, non-sequences and sequences of value types such as a List<int> all fail this
            // cast, since covariance covers only reference types.
            var enumerable = value as IEnumerable<object>;

            if (enumerable == null)
            {
                return false;
            }
            return enumerable.Any();
        }
    }
}
