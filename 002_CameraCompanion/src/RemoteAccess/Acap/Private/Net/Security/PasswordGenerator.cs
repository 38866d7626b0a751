namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Makes the password (and its salt) of a camera's user with the remote access service: random, new for each setup.
    /// </summary>
    internal class PasswordGenerator : IPasswordGenerator
    {
        private const int PasswordLength = 32;
        private const int SaltLength = 16;
        private const string Characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public RemotePassword GeneratePassword()
        {
            var password = RandomNumberGenerator.GetString(Characters, PasswordLength);
            var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(SaltLength));
            return new RemotePassword(password, salt);
        }
    }
}
