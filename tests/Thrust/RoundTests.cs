/*
 * Covers score saving and what follows a finished level: results menu choices in a time trial,
 * Continue into the next level, pausing, a two-player round and a turns round. Straight holds pad
 * one's stick right, and in these levels that is enough to reach the results. Because Play
 * prepends 30, frame n is the screen after the nth line given.
 */
using System.Linq;
using global::Thrust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Thrust.Source;
using Xunit;
using static Tests.TestEnvironment;

namespace Tests.Thrust
{
    public class RoundTests
    {
        private const string Straight = "Pad1.LeftStickX=1 90";

        [Fact]
        public void ScoresAreSavedOnlyWhenBought()
        {
            Assert.NotNull(TestEnvironment.Game);
            // SimulateTrialMode is on by default here, and a score submitted in that state is not
            // written.
            var trial = new ScoreManager { levelFile = "Level02" };
            trial.Load();
            trial.SubmitScore("Trial", "Level02", 9);
            trial.Save();
            var reloaded = new ScoreManager { levelFile = "Level02" };
            reloaded.Load();
            // A fresh manager loads from storage, so this check sees only what Save wrote.
            Assert.DoesNotContain(reloaded.GetScores("Level02", true), s => s.Name == "Trial");

            Guide.SimulateTrialMode = false;
            try
            {
                var bought = new ScoreManager { levelFile = "Level02" };
                bought.Load();
                bought.SubmitScore("Zed", "Level02", 3.5f);
                bought.SubmitScore("Amy", "Level02", 2.5f);
                bought.Save();

                var again = new ScoreManager { levelFile = "Level02" };
                again.Load();
                // With true the lower time comes first, so Amy's 2.5 leads Zed's 3.5.
                Assert.Equal(new[] { "Amy", "Zed" }, again.GetScores("Level02", true).Select(s => s.Name).ToArray());
                // Only the two bought entries count, since Trial's 9 was never stored.
                Assert.Equal(2, again.GetScoresCount("Level02", true));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void TimeTrialResultsContinueRestartLevelSelectAndQuit()
        {
            PadFlies(PlayerIndex.One, GameWork.OptionsData.ControlModeType.STICK_MODE);
            // The results menu is used four times: two Downs and Enter restart, one Down and Enter
            // continue, three Downs and Enter go to level select, and Up and Enter quit. The notes
            // on the checks below mark where each choice lands.
            string[] screens = Screens(Play("Enter", "Down", "Enter", Straight,
                "Down", "Down", "Enter", Straight,
                "Down", "Enter", "Pad1.B",
                "Down", "Enter", Straight, "Down", "Down", "Down", "Enter",
                "Down", "Enter", Straight, "Up", "Enter"));

            Assert.Contains("text \"Time: ", screens[4]);
            Assert.Contains("text \"0/3 CheckPoints\"", screens[7]);      // restarted
            Assert.Contains("text \"Time: ", screens[8]);
            Assert.Contains("swf Upsell_Final", screens[10]);             // no level after the trial's last
            Assert.Contains("text \"First Flight\"", screens[11]);         // its Back goes to level select
            Assert.Contains("text \"Time: ", screens[14]);
            Assert.Contains("text \"First Flight\"", screens[18]);         // level select
            Assert.Contains("text \"Time: ", screens[21]);
            Assert.Contains("text \"Time Trial\"", screens[23]);           // quit
        }

        [Fact]
        public void ContinueGoesToTheNextLevelInTheTier()
        {
            PadFlies(PlayerIndex.One, GameWork.OptionsData.ControlModeType.STICK_MODE);
            // Two Enters start the first level, and after the three stick holds the results show.
            // Down then Enter picks Continue, and a level with three checkpoints starts.
            string[] screens = Screens(Play("Enter", "Enter",
                "Pad1.LeftStickX=1 60", "Pad1.LeftStickX=-1 90", "Pad1.LeftStickX=1 130", "Down", "Enter"));

            Assert.Contains("text \"Time: ", screens[5]);
            Assert.Contains("text \"0/3 CheckPoints\"", screens[7]);
            // Continue moved the game on to Level02.
            Assert.Equal("Level02", GameWork.Instance.Level.ToString());
        }

        [Fact]
        public void PauseHoldsTheRoundTimeAndStartResumes()
        {
            PadFlies(PlayerIndex.One, GameWork.OptionsData.ControlModeType.STICK_MODE);
            // Escape opens the pause menu in frame 5. The bare 60 lets time pass while paused, and
            // RoundTime is read after it.
            string[] screens = Screens(Play("Enter", "Down", "Enter", "Pad1.LeftStickX=1 20", "Escape", "60"));
            float paused = GameWork.Instance.RoundTime;
            Assert.Contains("texture textures\\Trails_multi", screens[5]);
            Assert.Contains("model Models\\CheckPointRed", screens[5]);   // the level under the pause menu

            // The same run paused for 120 instead of 60 ends on the same round time, so no time
            // accrues under the pause menu.
            Play("Enter", "Down", "Enter", "Pad1.LeftStickX=1 20", "Escape", "120");
            Assert.Equal(paused, GameWork.Instance.RoundTime);

            // Start resumes, and the 30 after it adds play time, so RoundTime passes the paused
            // value by more than 0.5 and the pause texture is gone.
            screens = Screens(Play("Enter", "Down", "Enter", "Pad1.LeftStickX=1 20", "Escape", "60", "Pad1.Start", "30"));
            Assert.True(GameWork.Instance.RoundTime > paused + 0.5f);
            Assert.DoesNotContain("Trails_multi", screens[7]);

            // Escape and then Back from the pause menu lead to the main menu in frame 5.
            screens = Screens(Play("Enter", "Down", "Enter", "Escape", "Pad1.B"));
            Assert.Contains("text \"Time Trial\"", screens[5]);
        }

        [Fact]
        public void AHustleRoundRanksThePlayersAndShowsTheResults()
        {
            PadFlies(PlayerIndex.One, GameWork.OptionsData.ControlModeType.STICK_MODE);
            // Pad two is set to a trigger mode so that its triggers line flies the craft.
            GameWork.Instance.Options.SetControlMode(1, GameWork.OptionsData.ControlModeType.TRIGGERS_NORMAL);
            var scoring = GameWork.Instance.Scoring;
            // Totals carry over between tests, so the checks compare against the values read now.
            int first = scoring.GetTotalPoints(0), second = scoring.GetTotalPoints(1);
            string[] screens = Screens(Play("Down", "Enter", "Pad1.A", "Pad2.A", "Pad1.Start",
                "Down", "Enter", Straight, "Pad2.LeftTrigger=1 Pad2.RightTrigger=1 90",
                "Enter", "Escape", "Pad1.B"));

            // Once the level opens, both craft start 20 either side of the origin on Y.
            Assert.Contains("model Models\\Thrustman at (0,20,0)", screens[7]);
            Assert.Contains("model Models\\Thrustman at (0,-20,0)", screens[7]);
            Assert.Equal(first + 3, scoring.GetTotalPoints(0));      // first home
            // Pad two, home second, gains 2.
            Assert.Equal(second + 2, scoring.GetTotalPoints(1));
            Assert.Contains("text \"Continue\"", screens[9]);
            Assert.Contains("text \"0/3 CheckPoints\"", screens[10]);     // another round
            Assert.Contains("text \"Time Trial\"", screens[12]);
        }

        [Fact]
        public void ATurnsRoundGivesEachPlayerTheirTurnsInOrder()
        {
            PadFlies(PlayerIndex.One, GameWork.OptionsData.ControlModeType.STICK_MODE);
            string fly = "Pad1.LeftTrigger=1 Pad1.RightTrigger=1 90";
            // One turn is set here, but each player ends with three turns, as checked below, after
            // the menus are used.
            GameWork.Instance.TurnsMode.SetNumTurns(1);
            string[] screens = Screens(Play("Down", "Down", "Enter", "Right", "Enter", "Down", "Enter",
                "Enter", fly, "Enter", fly, "Enter", fly,
                "Down", "Enter", "Pad1.X", "Pad1.Start", "Enter", fly, "Enter", fly, "Enter", fly));
            TurnsModeData turns = GameWork.Instance.TurnsMode;

            Assert.Contains("text \"Player One Get Ready!\"", screens[7]);
            Assert.Contains("text \"Player One Get Ready!\"", screens[11]);
            Assert.Contains("text \"Player Two Get Ready!\"", screens[13]);
            Assert.Contains("text \"Reversed\"", screens[15]);              // Change Controls
            Assert.Contains("text \"Straight\"", screens[16]);
            Assert.Contains("text \"Player Two Get Ready!\"", screens[17]);
            Assert.Contains("text \"Continue\"", screens[23]);
            Assert.All(turns.Players, p => Assert.Equal(3, p.TurnsHad));
            Assert.All(turns.Players, p => Assert.True(p.BestTime > 0));
            Assert.False(turns.IsGameInProgress());
            // Player Two's controls were shown as Reversed, then as Straight after one X in Change
            // Controls, and TRIGGERS_NORMAL is what it keeps.
            Assert.Equal(GameWork.OptionsData.ControlModeType.TRIGGERS_NORMAL, turns.Players.Single(p => p.Name == "Player Two").Controls);
        }
    }
}
