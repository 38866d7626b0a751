/*
 * Turns a string into base64 text that only the same user or computer can turn back. On Windows it
 * uses DPAPI with fixed extra entropy. On other systems it uses AES-CBC with a random 32-byte key
 * file per scope, under the user's or the common application data folder. The IV is stored in
 * front of the ciphertext. Text protected on one kind of system cannot be unprotected on the
 * other, because the two formats differ.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CameraCompanion.Sites.Access.Password.Private
{
    /// <summary>
    /// Protects strings with the Windows data protection of the current user or of the local computer. Where that
    /// is not available (another operating system), with AES and a key of the current user or of the computer kept in
    /// a file that only its owner reads.
    /// </summary>
    internal class StringProtector : IStringProtector
    {
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Camera Companion");

        public string ProtectWithCurrentUser(string unprotectedText)
        {
            return Protect(unprotectedText, DataProtectionScope.CurrentUser);
        }

        public string ProtectWithLocalComputer(string unprotectedText)
        {
            return Protect(unprotectedText, DataProtectionScope.LocalMachine);
        }

        public string UnprotectWithLocalComputer(string protectedText)
        {
            return Unprotect(protectedText, DataProtectionScope.LocalMachine);
        }

        public string UnprotectWithCurrentUser(string protectedText)
        {
            return Unprotect(protectedText, DataProtectionScope.CurrentUser);
        }

        private static string Protect(string text, DataProtectionScope scope)
        {
            var data = Encoding.UTF8.GetBytes(text);
            if (OperatingSystem.IsWindows())
            {
                return Convert.ToBase64String(ProtectedData.Protect(data, Entropy, scope));
            }

            // Aes.Create makes a fresh random IV for each call, so the same text gives different
            // output each time.
            using (var aes = Aes.Create())
            {
                aes.Key = Key(scope);
                var iv = aes.IV;
                // EncryptCbc pads with PKCS7. For example, 5 bytes of text give 16 bytes of
                // cipher, and with the 16-byte IV in front that makes 32 bytes, or 44 base64
                // characters.
                var cipher = aes.EncryptCbc(data, iv);
                var result = new byte[iv.Length + cipher.Length];
                iv.CopyTo(result, 0);
                cipher.CopyTo(result, iv.Length);
                return Convert.ToBase64String(result);
            }
        }

        private static string Unprotect(string protectedText, DataProtectionScope scope)
        {
            var data = Convert.FromBase64String(protectedText);
            if (OperatingSystem.IsWindows())
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(data, Entropy, scope));
            }

            using (var aes = Aes.Create())
            {
                aes.Key = Key(scope);
                // BlockSize is in bits, so for AES this is 16 bytes, the length of the stored IV.
                // Data of 16 bytes or fewer cannot hold any cipher block, so it is rejected.
                var blockSize = aes.BlockSize / 8;
                if (data.Length <= blockSize)
                {
                    throw new CryptographicException("The protected data is too short.");
                }

                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(blockSize), data.AsSpan(0, blockSize)));
            }
        }

        private static byte[] Key(DataProtectionScope scope)
        {
            // CurrentUser uses the user's application data folder and LocalMachine the common one,
            // so each scope has its own key.
            var folder = Environment.GetFolderPath(scope == DataProtectionScope.CurrentUser
                ? Environment.SpecialFolder.ApplicationData
                : Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
            var file = Path.Combine(folder, "Camera Companion", "protection.key");
            // The key is created on first use and read back on every later call. Deleting the file
            // makes all text protected before that impossible to unprotect.
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
                // Only the owner may read or write the key file. This call is reached only off
                // Windows, where Unix file modes apply.
                File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }

            return File.ReadAllBytes(file);
        }
    }
}
