/*
 * Drives whole level runs through Play, which types the lines as input and returns the printed
 * frames; Screens splits them so that frame n follows the nth line after the prepended 30. Each
 * test first saves a pad's settings with PadFlies so the craft answers to the stick. It then
 * checks the text, models and sound cues that particular frames report.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Thrust.Source;
using Xunit;
using static Tests.TestEnvironment;


namespace Tests.Thrust
{
    public class LevelTests
    {
        [Fact]
        public void ATimeTrialFromTheStartToTheLeaderboard()
        {
            PadFlies(PlayerIndex.One, GameWork.OptionsData.ControlModeType.STICK_MODE);
            // Steering right, left and right again carries the craft past both checkpoints and
            // laps, as the frames checked below show. The last lines confirm, type the name Ann
            // and answer 5.
            string[] screens = Screens(Play("Enter", "Enter",
                "Pad1.LeftStickX=1 60", "Pad1.LeftStickX=-1 90", "Pad1.LeftStickX=1 90",
                "Enter", "Enter", "Ann", "5"));

            Assert.Contains("text \"1/2 Laps\"", screens[2]);
            Assert.Contains("text \"0/2 CheckPoints\"", screens[2]);
            Assert.Contains("text \"Final Lap!\"", screens[3]);
            Assert.Contains("text \"1/2 CheckPoints\"", screens[4]);
            Assert.Contains("text \"Time: ", screens[5]);
            Assert.Contains("text \"Select your profile\"", screens[6]);
            Assert.Contains("[guide] keyboard \"Name\"", screens[6]);
            // Pulls the finishing time from the results frame. The line reads text "Time: value",
            // so after splitting on spaces item 2 is the value with a closing quote, which is
            // trimmed before it is matched against the leaderboard entry.
            string time = screens[5].Split('\n').First(l => l.Contains("Time: ")).Split(' ')[2].TrimEnd('"');
            Assert.Contains("text \"1. Ann " + time + "\"", screens[8]);
            Assert.Contains("texture Advertising\\Advert_0", screens[8]);
            // The entered name also joins the saved profile list.
            Assert.Contains("Ann", GameWork.Instance.Profiles.m_names);
        }

        [Fact]
        public void CheckPointsCountOnlyInTurnAndTheHintHoldsPlayUntilDismissedOrTurnedOff()
        {
            PadFlies(PlayerIndex.Three, GameWork.OptionsData.ControlModeType.STICK_MODE);
            // Pad three is used because PadFlies turns the controls hint off only for pad one, so
            // here the hint still appears.
            string[] screens = Screens(Play("Pad3.A", "Pad3.A", "Pad3.LeftStickX=1 30", "Pad3.A",
                "Pad3.LeftStickX=1 40", "Pad3.LeftStickX=-1 90", "Pad3.LeftStickX=1 130"));

            Assert.Contains("texture Textures\\hint_controls", screens[2]);
            Assert.Contains("model Models\\Thrustman at (0,0,0)", screens[3]);   // held by the hint
            Assert.DoesNotContain("hint_controls", screens[4]);
            Assert.Contains("text \"1/2 CheckPoints\"", screens[5]);
            // Once the first checkpoint is passed it turns green, and the next one, further along
            // X, is red.
            Assert.Contains("model Models\\CheckPointGreen at (96,-96,-16)", screens[5]);
            Assert.Contains("model Models\\CheckPointRed at (192,-96,-16)", screens[5]);
            Assert.Contains("particles 48", screens[5]);
            Assert.Contains("TriggerCheckpoint", GameWork.Instance.SoundBank.PlayedCues);

            // back over the first checkpoint: it is not the next one
            Assert.Contains("text \"1/2 CheckPoints\"", screens[6]);
            Assert.Contains("text \"1/2 Laps\"", screens[6]);
            // over it again and on over the second: a lap, and the checkpoints wait for the next one
            Assert.Contains("text \"Final Lap!\"", screens[7]);
            // After the lap the red model is back at the first checkpoint's position, making that
            // one next again.
            Assert.Contains("model Models\\CheckPointRed at (96,-96,-16)", screens[7]);

            // X turns the hint off for good for this profile
            screens = Screens(Play("Pad3.A", "Pad3.A", "Pad3.X", "Escape", "Pad3.B", "Pad3.A", "Pad3.A"));
            Assert.Contains("texture Textures\\hint_controls", screens[2]);
            Assert.DoesNotContain("hint_controls", screens[3]);
            // After Escape, Back and two presses of A the level is entered again, and the hint
            // stays away.
            Assert.DoesNotContain("hint_controls", screens[7]);
            PersistentPlayerData saved = null;
            PersistentPlayerData.Load(PlayerIndex.Three, ref saved);
            // Loading from storage shows the setting outlived the session, not just the in-memory
            // data.
            Assert.True(saved.IsHintDisabled("Textures\\hint_controls"));
        }
    }
}
