/*
 * Checks that Switches parses command-line arguments into ordered, keyed value lists, and that
 * KeyValidator.Validate throws.
 */
using DalrotroCore;
using Xunit;

namespace Tests.TestRunnerGui
{
    public class TestRunnerSwitchesTests
    {
        [Fact]
        public void DiscoversPositionalsAndSwitchesInOrder()
        {
            var switches = new Switches().DiscoverSwitches(new[] { "p.xml", "--run", "--glob=a=b*", "--target=x", "other.xml", "--target=y" });

            // Positionals are keyed arg0, arg1 in arrival order; a repeated switch keeps its first
            // key position and appends its values.
            Assert.Equal(new[] { "arg0", "run", "glob", "target", "arg1" }, switches.Keys);
            Assert.Equal(new[] { "p.xml" }, switches["arg0"]);
            Assert.Equal(new[] { string.Empty }, switches["run"]);
            // Only the first '=' splits name from value, so "a=b*" stays intact.
            Assert.Equal(new[] { "a=b*" }, switches["glob"]);
            Assert.Equal(new[] { "x", "y" }, switches["target"]);
            Assert.Equal(new[] { "other.xml" }, switches["arg1"]);
        }

        [Fact]
        public void TheLicenceCheckRefuses()
        {
            Assert.Throws<InvalidDalrotroException>(() => KeyValidator.Validate());
        }
    }
}
