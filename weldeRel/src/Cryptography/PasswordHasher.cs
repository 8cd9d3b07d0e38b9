using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace weldeRel.Cryptography
{
    public static class PasswordHasher
    {
        /// <summary>
        /// Computes a salted SHA1 hash of a password.
        /// </summary>
        public static string ComputePasswordHash(string password)
        {
            string salt = "SALT_PLACEHOLDER";

            SHA1 sha = System.Security.Cryptography.SHA1.Create();
            System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
            Byte[] hashedResult;

            // assemble the salted password
            string saltedPassword = salt + password;

            // convert the salted plaintext password to bytes
            Byte[] saltedPasswordAsBytes = encoder.GetBytes(saltedPassword);

            // hash the salted password
            hashedResult = sha.ComputeHash(saltedPasswordAsBytes);

            // convert the salted hashed password to a string
            return encoder.GetString(hashedResult).Replace('\0', '*');
        }
    }
}
