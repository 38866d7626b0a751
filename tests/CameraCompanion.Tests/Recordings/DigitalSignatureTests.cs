using CameraCompanion.Recordings.Export.DigitalSignature.Private;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The rules of the digital signature dialog an export asks through: while signing with a password is chosen, the
    /// password must be given and its confirmation must match it exactly. (The dialog's view model takes the help service,
    /// which needs the WPF help viewer, so the test host tests its rules.)
    /// </summary>
    public class DigitalSignatureTests
    {
        [Fact]
        public void PasswordMustBeGivenAndConfirmedExactly()
        {
            var password = "secret";
            var given = new EmptyPasswordValidationRule();
            // The rule takes a function, not a string, so it reads the current password each time.
            // The change below relies on that.
            var confirmed = new ConfirmPasswordValidationRule(() => password);

            Assert.False(given.Validate(null));
            // A password of only whitespace counts as not given.
            Assert.False(given.Validate("   "));
            Assert.True(given.Validate(password));
            // Matching is case-sensitive.
            Assert.False(confirmed.Validate("Secret"));
            Assert.False(confirmed.Validate(null));
            Assert.True(confirmed.Validate("secret"));

            password = "changed";
            Assert.False(confirmed.Validate("secret"));
            // A failed confirmation leaves a message to show.
            Assert.NotEmpty(confirmed.ErrorMessage);
        }
    }
}
