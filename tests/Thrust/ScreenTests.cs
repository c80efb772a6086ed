/*
 * Drives the game's menus with scripted key presses and checks both the screens they produce and
 * the state left in the shared GameWork.Instance. Each test passes keys to Play, splits the output
 * with Screens, and looks for text, textures or swf frames on chosen screens.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using global::Thrust;
using Thrust.Source;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests.Thrust
{
    public class ScreenTests
    {
        [Fact]
        public void TurnsModeMenuChangesRoundsPlayersAndControlsThenStartsTheRound()
        {
            // GameWork.Instance outlives each test, so rounds start from 1. The Right presses then
            // step to 3, 5 and 11 and wrap back to 1, and Left returns to 11.
            GameWork.Instance.TurnsMode.SetNumTurns(1);
            // Screens line up with keys, so screens[n] follows the nth key: the first Enter is key
            // 3, so the menu shows at screens[3].
            string[] screens = Screens(Play("Down", "Down", "Enter",
                "Right", "Right", "Right", "Right", "Left",
                "Down", "Left", "Right", "Right",
                "Down", "Right", "Right", "Right", "Left",
                "Enter"));
            TurnsModeData turns = GameWork.Instance.TurnsMode;

            Assert.Contains("text \"Rounds: \"", screens[3]);
            Assert.Contains("text \"3\"", screens[4]);
            Assert.Contains("text \"5\"", screens[5]);
            Assert.Contains("text \"11\"", screens[6]);
            Assert.Contains("text \"1\"", screens[7]);
            Assert.Contains("text \"11\"", screens[8]);
            Assert.Contains("text \"2\"", screens[10]);     // no fewer than two players
            Assert.Contains("text \"Player Four\"", screens[12]);
            // Right cycles the controls through Straight, Stick and Reversed, and the last Left
            // returns to Stick.
            Assert.Contains("text \"Straight\"", screens[14]);
            Assert.Contains("text \"Stick\"", screens[15]);
            Assert.Contains("text \"Reversed\"", screens[16]);
            Assert.Equal(GameWork.OptionsData.ControlModeType.STICK_MODE, turns.Players[0].Controls);

            Assert.Equal(11, turns.NumTurns);
            Assert.Equal(4, turns.GetNumPlayers());
            Assert.True(turns.IsGameInProgress());
            Assert.Equal("Player One", turns.CurrentPlayer.Name);
            Assert.Contains("text \"First Flight\"", screens[18]);
        }

        [Fact]
        public void HowToPlayTurnsItsPages()
        {
            string[] screens = Screens(Play("Down", "Down", "Down", "Enter", "Right", "Enter", "Left"));
            // Right and Enter both turn forward and Left turns back, so with two pages each step
            // alternates between tip1 and tip2.
            Assert.Contains("texture textures\\Trails_tip1", screens[4]);
            Assert.Contains("texture textures\\Trails_tip2", screens[5]);
            Assert.Contains("texture textures\\Trails_tip1", screens[6]);
            Assert.Contains("texture textures\\Trails_tip2", screens[7]);
        }

        [Fact]
        public void TheCreditsCodeTogglesEasterTime()
        {
            bool before = GameWork.Instance.easterTime;
            string[] screens = Screens(Play("Up", "Up", "Enter",
                "Up Pad1.LeftTrigger=0.3", "Down", "Left", "Right", "Right", "Down Pad1.LeftTrigger=0.8"));

            Assert.Contains("texture textures\\creditsp1", screens[8]);
            Assert.Contains("text \"Time Trial\"", screens[9]);
            Assert.NotEqual(before, GameWork.Instance.easterTime);

            // a wrong step starts the code again
            Screens(Play("Up", "Up", "Enter", "Up Pad1.LeftTrigger=0.3", "Up", "Left", "Right", "Right", "Down Pad1.LeftTrigger=0.8"));
            // Completing the code again would flip the flag back, so it still differing shows the
            // broken sequence did not toggle it.
            Assert.NotEqual(before, GameWork.Instance.easterTime);
        }

        [Fact]
        public void TheUpsellAsksToPurchaseAndTheGameStaysATrial()
        {
            string[] screens = Screens(Play("Up", "Enter", "20", "Enter", "Enter"));
            Assert.Contains("swf Upsell_Final frame 10/10", screens[3]);
            // The message may be on either of the two screens after the upsell.
            Assert.Contains("Unable to display the marketplace", screens[4] + screens[5]);

            SignedInGamer.SimulateSignIn("Buyer", PlayerIndex.One, true);
            try
            {
                string output = Play("Up", "Enter", "Enter");
                Assert.Contains("[guide] marketplace shown for Buyer", output);
                Assert.True(Guide.IsTrialMode);
            }
            finally
            {
                // Signing out here, even when an assertion fails, keeps the signed-in gamer from
                // carrying into other tests.
                SignedInGamer.SimulateSignOut(PlayerIndex.One);
            }
        }
    }
}
