/*
 * Checks the start-up refusal for a user who is not entitled. The user is logged,
 * Application.quitting fires once and myID stays 0. A second PlatformManager, like the one a scene
 * reload brings, destroys itself without quitting again. Program.Main returns 0 after the refusal
 * and no Player is built.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void UnentitledUserIsLoggedAndTheGameQuits()
    {
        // Counts the quit events; the handler is removed in finally so that later tests do not add
        // to this count.
        int quits = 0;
        System.Action quit = () => quits++;
        Application.quitting += quit;
        try
        {
            new GameObject("Platform").AddComponent<PlatformManager>();
            Assert.Equal(1, quits);
            Assert.Contains(Logs, log => log.StartsWith("You are not entitled to use this app."));
            Assert.Equal(0UL, PlatformManager.myID);

            // The copy a scene reload brings destroys itself and asks nothing again.
            var copy = new GameObject("Platform").AddComponent<PlatformManager>();
            Run(0.1f);
            // Uses Unity's equality for objects, which is true for an object that has been
            // destroyed.
            Assert.True(copy == null);
            Assert.Equal(1, quits);
        }
        finally
        {
            Application.quitting -= quit;
        }
    }

    [Fact]
    public void TheStartEndsOnTheRefusalBeforeTheStage()
    {
        Assert.Equal(0, Program.Main());
        Assert.Contains(Logs, log => log.StartsWith("You are not entitled to use this app."));
        Assert.Empty(Object.FindObjectsOfType<Player>(true));
    }
}
