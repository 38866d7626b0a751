/*
 * Fixed strings shared by the account code: the built-in account name, the default password, and
 * the comment texts for the admin, operator and viewer accounts.
 */
namespace CameraCompanion.Sites.Access.Password
{
    public static class DefaultCredentials
    {
        public static readonly string TelvonexUserName = "root";
        /// <summary>
        /// AccountService.HasPasswordAsync logs in with this value to find out whether an account
        /// has a password of its own.
        /// </summary>
        public static readonly string DefaultTelvonexPassword = "pass";
        public static readonly string AdminUserComment = "The admin user for the TELVONEX Camera Companion";
        public static readonly string OperatorUserComment = "The operator user for the TELVONEX Camera Companion";
        public static readonly string ViewerUserComment = "The viewer user for the TELVONEX Camera Companion";
    }
}
