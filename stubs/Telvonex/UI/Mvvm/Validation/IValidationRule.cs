// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm.Validation): a rule that a view model checks a property's value with.
namespace Telvonex.UI.Mvvm.Validation
{
    public interface IValidationRule
    {
        string ErrorMessage { get; }

        bool Validate(object value);
    }
}
