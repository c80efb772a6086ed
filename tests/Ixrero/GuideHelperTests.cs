/*
 * Tests that GuideHelper queues message boxes and opens one only from its own Update while the
 * guide is closed. The gamer-services update closes the open box and runs its callback. Output
 * goes to a captured writer so the test can see which box has appeared.
 */
using System.IO;
using Ixrero.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Tests.Ixrero
{
    public class GuideHelperTests
    {
        [Fact]
        public void MessageBoxesWaitTheirTurnUntilTheGuideIsNotVisible()
        {
            TextWriter old = Game.Output;
            var output = new StringWriter();
            Game.Output = output;
            try
            {
                bool closed = false;
                GuideHelper.BeginShowMessageBox(PlayerIndex.One, "First", "one", new[] { "OK" }, 0, MessageBoxIcon.None, r => closed = r.IsCompleted, null);
                GuideHelper.BeginShowMessageBox(PlayerIndex.One, "Second", "two", new[] { "OK" }, 0, MessageBoxIcon.Error, null, null);
                // Begin only queues the box; nothing is shown before an update.
                Assert.Equal("", output.ToString());

                GuideHelper.Update(new GameTime());
                Assert.True(Guide.IsVisible);
                Assert.Contains("First", output.ToString());
                GuideHelper.Update(new GameTime());
                // The first box still holds the guide open, so this update leaves the second box
                // queued.
                Assert.DoesNotContain("Second", output.ToString());

                TestEnvironment.Game.GamerServices.Update(new GameTime());
                Assert.True(closed);
                GuideHelper.Update(new GameTime());
                Assert.Contains("Second", output.ToString());
                TestEnvironment.Game.GamerServices.Update(new GameTime());
                Assert.False(Guide.IsVisible);
            }
            finally
            {
                // Restored so that later tests write to the previous output.
                Game.Output = old;
            }
        }
    }
}
