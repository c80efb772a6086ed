/*
 * Walks the main menu with typed key and pad lines and checks the printed frames. It covers the
 * logo before the menu, exit with and without the upsell, each menu item's screen and Back, level
 * select contents by purchase state, and the join screen's control and rumble toggles. Tests that
 * switch Guide.SimulateTrialMode off restore it in finally, because the guide is shared by every
 * test and the tests run one at a time.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Thrust.Source;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests.Thrust
{
    public class MenuTests
    {
        [Fact]
        public void TheLogoPlaysThenTheMainMenuAndExitGoesThroughTheUpsell()
        {
            // Start is used rather than Play, so no 30 is prepended and the first frame still
            // catches the logo mid-animation.
            string[] screens = Screens(Start("Enter", "20", "Up", "Enter", "Pad1.B", "Down"));

            Assert.Contains("swf Ixrero_Logo_Animate_HBF frame 8/15", screens[0]);
            Assert.DoesNotContain("Time Trial", screens[0]);
            Assert.Contains("text \"Time Trial\"", screens[1]);
            // Up from the first item moves the highlight to Exit, drawn in yellow.
            Assert.Contains("text \"Exit\" at (182,390) {R:255 G:255 B:0 A:255}", screens[2]);
            Assert.Contains("swf Upsell_Final frame", screens[3]);
            Assert.Contains("texture Videos\\thruststrialsequence_", screens[3]);
            // Back on the upsell exits: the line after it is never read
            Assert.Equal(5, screens.Length);
        }

        [Fact]
        public void BoughtExitEndsTheGameAtOnce()
        {
            // With trial simulation off, the game runs as bought.
            Guide.SimulateTrialMode = false;
            try
            {
                string[] screens = Screens(Play("Up", "Enter", "Down"));
                // Three frames come from the 30, Up and Enter; Enter on Exit ends the run before
                // Down is read.
                Assert.Equal(3, screens.Length);
                Assert.DoesNotContain("Upsell_Final", string.Join("", screens));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Theory]
        [InlineData(0, "text \"First Flight\"")]
        [InlineData(1, "texture textures\\Trails_multi")]
        [InlineData(2, "text \"Rounds: \"")]
        [InlineData(3, "texture textures\\Trails_tip1")]
        [InlineData(4, "texture textures\\creditsp1")]
        public void TheMainMenuLeadsToEachScreenAndBackReturns(int item, string shown)
        {
            // The item's count of Downs reaches the item, Enter opens it and Pad1.B goes back.
            // With Play's 30 in front, the opened screen is frame item+1 and the menu frame
            // item+2; item 2, for example, types 30, Down, Down, Enter, B and checks frames 3 and
            // 4.
            var lines = Enumerable.Repeat("Down", item).Concat(new[] { "Enter", "Pad1.B" }).ToArray();
            string[] screens = Screens(Play(lines));

            Assert.Contains(shown, screens[item + 1]);
            Assert.Contains("text \"Time Trial\"", screens[item + 2]);
        }

        [Fact]
        public void LevelSelectListsTheTrialTiersAndHustleLeavesOutSinglePlayerLevels()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                // Enter opens level select and Down moves the highlight to Chicane, drawn in
                // yellow.
                string timeTrial = Screens(Play("Enter", "Down"))[2];
                Assert.Contains("text \"Expert\"", timeTrial);
                Assert.Contains("text \"Needle\"", timeTrial);
                Assert.Contains("text \"Chicane\" at (222,150) {R:255 G:255 B:0 A:255}", timeTrial);

                // Down and Enter open the join screen, Pad1.A joins and Start moves on, so frame 4
                // lists the levels, where Needle is absent.
                string hustle = Screens(Play("Down", "Enter", "Pad1.A", "Pad1.Start"))[4];
                Assert.Contains("text \"Figure Eight\"", hustle);
                Assert.DoesNotContain("Needle", hustle);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }

            // Back in trial mode, the select screen offers Chicane but no Advanced tier.
            string trial = Screens(Play("Enter"))[1];
            Assert.Contains("text \"Chicane\"", trial);
            Assert.DoesNotContain("Advanced", trial);
        }

        [Fact]
        public void MultiPlayerSelectJoinsPadsAndSetsTheirControlsAndRumble()
        {
            var options = GameWork.Instance.Options;
            // Pad one's saved mode is Reversed, which the join screen shows once the pad joins.
            TestEnvironment.PadFlies(PlayerIndex.One, GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED);

            // Three presses of X cycle the mode round to Reversed again, and two of Y turn rumble
            // off and on. That is why the settings checked below match where pad one began.
            string[] screens = Screens(Play("Down", "Enter", "Pad1.A", "Pad3.A", "Pad1.X", "Pad1.Y", "Pad1.Y", "Pad1.LeftTrigger=1 20", "Pad1.X", "Pad1.X"));

            Assert.True(GameWork.Instance.m_playersJoined[0]);
            Assert.False(GameWork.Instance.m_playersJoined[2]);     // a trial takes two players
            Assert.Contains("text \"Reversed\"", screens[3]);
            Assert.Contains("text \"Straight\"", screens[5]);
            Assert.Contains("text \"Off\"", screens[6]);
            Assert.Contains("text \"On\"", screens[7]);
            Assert.Equal(GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED, options.GetControlMode(0));
            Assert.True(options.GetControlRumble(0));

            // the craft thrusts, the pad rumbles and its grid scrolls while the craft stays put
            string grid = string.Join("\n", screens[7].Split('\n').Where(l => l.Contains("gridCross")));
            // Only the gridCross lines of the frames before and after the trigger hold are
            // compared, which separates the scroll from other drawing.
            Assert.Contains("rumble Pad1 1,0", screens[8]);
            Assert.NotEqual(grid, string.Join("\n", screens[8].Split('\n').Where(l => l.Contains("gridCross"))));
            Assert.Contains("model Models\\Thrustman at (-140,200,250)", screens[8]);
        }
    }
}
