namespace CameraCompanion.SignIn.UserAccount
{
    /// <summary>
    /// The signed-in user's account with the maker: e-mail and name; all empty when it could not be read.
    /// </summary>
    public class UserAccountInfo
    {
        public UserAccountInfo(string email, string firstName, string lastName)
        {
            Email = email ?? string.Empty;
            FirstName = firstName ?? string.Empty;
            LastName = lastName ?? string.Empty;
        }

        public string Email { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }
    }
}
