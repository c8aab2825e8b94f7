/*
 * Verifies a time-based one-time code against the Base32 secret kept for a user in users.txt,
 * which is read again on every call.
 */
using System;
using System.IO;
using System.Linq;
using OtpNet;

namespace SimpleAuthLib
{
    public static class SimpleAuth
    {
        // users.txt beside the program holds one "name=BASE32SECRET" line per user.
        public static bool Authenticate(string username, string otpCode)
        {
            var secret = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "users.txt"))
                .Select(line => line.Split('=', 2))
                .FirstOrDefault(user => user[0] == username)?[1];
            // An unknown user or a null code fails before any decoding.
            return secret != null && otpCode != null && new Totp(Base32Encoding.ToBytes(secret)).VerifyTotp(otpCode, out _);
        }
    }
}
