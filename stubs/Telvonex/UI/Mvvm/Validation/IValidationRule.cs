// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm.Validation): a rule that a view model's property value must keep.
namespace Telvonex.UI.Mvvm.Validation
{
    public interface IValidationRule
    {
        /// <summary>Why the last value validated was refused.</summary>
        string ErrorMessage { get; }

        bool Validate(object value);
    }
}
