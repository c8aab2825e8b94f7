using System;
using System.IO;
using System.Reflection;
using System.Threading;
using OtpNet;
using Xunit;

[Collection("Console")]
[CollectionDefinition("Console", DisableParallelization = true)]
public class SimpleAuthTests
{
    static string Run(string input)
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        Assembly.Load("SimpleAuth").EntryPoint.Invoke(null, null);
        return output.ToString().TrimEnd();
    }

    // The current code of the example user in users.txt, not taken too close to the end of its 30-second step.
    static string CurrentCode()
    {
        var secret = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.txt")).Split('=', 2)[1].Trim();
        var totp = new Totp(Base32Encoding.ToBytes(secret));
        if (totp.RemainingSeconds() < 2) Thread.Sleep(2000);
        return totp.ComputeTotp();
    }

    [Fact]
    public void CurrentCodeOfKnownUserIsOk() => Assert.Equal("username: code: OK", Run($"alice\n{CurrentCode()}\n"));

    [Theory]
    [InlineData("alice\n000000\n")] // wrong code
    [InlineData("bob\n{code}\n")] // unknown user with alice's current code
    [InlineData("alice\n")] // end of input: the code is null
    public void OtherwiseWrongCode(string input) => Assert.Equal("username: code: Wrong code", Run(input.Replace("{code}", CurrentCode())));
}
