/*
 * Prompts on the console for a username and code, checks them with SimpleAuth.Authenticate, and
 * prints the outcome.
 */
using System;
using SimpleAuthLib;

class Program
{
    static void Main()
    {
        Console.Write("username: ");
        string username = Console.ReadLine();
        Console.Write("code: ");
        string otpCode = Console.ReadLine();
        // Both inputs are passed on exactly as read, including null when ReadLine hits end of
        // input.
        bool ok = SimpleAuth.Authenticate(username, otpCode);
        if (ok) Console.WriteLine("OK"); else Console.WriteLine("Wrong code");
    }
}
