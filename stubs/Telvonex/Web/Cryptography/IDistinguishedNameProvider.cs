// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Cryptography): the contract of the provider of the subject
// (distinguished name) of the certificates the program makes for remote access; the program holds the class.
namespace Telvonex.Web.Cryptography
{
    public interface IDistinguishedNameProvider
    {
        string GetDistinguishedName();
    }
}
