/*
 * Tests the rules classes without running the game: turn order and best times in TurnsModeData,
 * the three-way control cycle of a player record, and ScoringData's points per rank, round state,
 * winner and overall positions. Each test builds its own objects, so nothing depends on earlier
 * tests.
 */
using global::Thrust;
using Thrust.Source;
using Xunit;
using static Thrust.Source.GameWork;

namespace Tests.Thrust
{
    public class RulesTests
    {
        [Fact]
        public void TurnsTakeTheirTurnsInOrderKeepingBestTimes()
        {
            var turns = new TurnsModeData();
            turns.AddPlayer("Ann", OptionsData.ControlModeType.TRIGGERS_REVERSED);
            turns.AddPlayer("Bob", OptionsData.ControlModeType.STICK_MODE);
            // With two turns each, Ann runs out after her second time and NextPlayer moves to Bob.
            turns.SetNumTurns(2);
            Assert.False(turns.IsGameInProgress());

            turns.StartRound();
            Assert.Equal("Ann", turns.CurrentPlayer.Name);
            Assert.True(turns.FirstTurn());
            // RegisterTime reports whether the time beats the player's best: Ann's first 30 does
            // and her 35 doesn't, while Bob's 20 improves on his 25.
            Assert.True(turns.RegisterTime(30));
            Assert.True(turns.PlayerHasTurnsLeft());
            Assert.False(turns.RegisterTime(35));
            Assert.False(turns.PlayerHasTurnsLeft());
            Assert.True(turns.NextPlayer());
            Assert.Equal("Bob", turns.CurrentPlayer.Name);
            Assert.True(turns.RegisterTime(25));
            Assert.True(turns.RegisterTime(20));
            Assert.False(turns.IsNextPlayer());
            // Bob was last, so NextPlayer fails, the game ends and there is no current player.
            Assert.False(turns.NextPlayer());
            Assert.False(turns.IsGameInProgress());
            Assert.Null(turns.CurrentPlayer);

            // Sorting by best time puts Bob's 20 ahead of Ann's 30, and each keeps the lower of
            // the times registered.
            turns.SortPlayers();
            Assert.Equal("Bob", turns.Players[0].Name);
            Assert.Equal(20, turns.Players[0].BestTime);
            Assert.Equal(30, turns.Players[1].BestTime);

            for (int i = 0; i < 8; ++i)
                turns.AddPlayer("P" + i, OptionsData.ControlModeType.TRIGGERS_NORMAL);
            // Eight were added to the two already there, yet the count is 8, so additions past
            // eight are not kept.
            Assert.Equal(8, turns.GetNumPlayers());
            Assert.Equal(Thrustman.PlayerColour.RED, turns.Players[4].Colour);
        }

        [Fact]
        public void APlayersControlsCycleBothWays()
        {
            var player = new TurnsModeData.PlayerRecord("Ann", OptionsData.ControlModeType.TRIGGERS_REVERSED, true, Thrustman.PlayerColour.RED);
            // The cycle runs REVERSED, NORMAL, STICK and back to REVERSED; ToggleControlsBack
            // walks it the other way.
            player.ToggleControls();
            Assert.Equal(OptionsData.ControlModeType.TRIGGERS_NORMAL, player.Controls);
            player.ToggleControls();
            Assert.Equal(OptionsData.ControlModeType.STICK_MODE, player.Controls);
            player.ToggleControls();
            Assert.Equal(OptionsData.ControlModeType.TRIGGERS_REVERSED, player.Controls);
            player.ToggleControlsBack();
            Assert.Equal(OptionsData.ControlModeType.STICK_MODE, player.Controls);
            player.ToggleControlsBack();
            Assert.Equal(OptionsData.ControlModeType.TRIGGERS_NORMAL, player.Controls);
        }

        [Fact]
        public void HustlePointsRanksWinnerAndOverallPositions()
        {
            var scoring = new ScoringData();
            scoring.SetTargetPoints(5);
            scoring.RoundReset(3);
            Assert.Equal(ScoringData.Ranking.RANK_FIRST, scoring.SucceedPlayer(2));
            // Successes fill ranks from the top and a failure takes the bottom, here third of
            // three, so player 1's later success is second.
            Assert.Equal(ScoringData.Ranking.RANK_THIRD, scoring.FailPlayer(0));
            Assert.False(scoring.AllPlayersFinished());
            Assert.True(scoring.IsPlayerFinished(2));
            Assert.False(scoring.IsPlayerFinished(1));
            Assert.Equal(ScoringData.Ranking.RANK_SECOND, scoring.SucceedPlayer(1));
            Assert.True(scoring.AllPlayersFinished());

            // Points go 3, 2 and 1 for first, second and third.
            Assert.Equal(3, scoring.GetTotalPoints(2));
            Assert.Equal(2, scoring.GetTotalPoints(1));
            Assert.Equal(1, scoring.GetTotalPoints(0));
            Assert.Equal(2, scoring.GetPlayerByRank(ScoringData.Ranking.RANK_FIRST));
            Assert.True(scoring.WasPlayerSuccessful(1));
            Assert.False(scoring.WasPlayerSuccessful(0));
            // No one has reached the target of 5 yet, so there is no winner.
            Assert.Equal(-1, scoring.GetWinner());
            // Overall positions count from 0. Player 2 with 3 points is 0, player 0 with 1 point
            // is 2, and player 3, outside the three-player round with 0 points, is 3.
            Assert.Equal(0, scoring.GetOverallPosition(2));
            Assert.Equal(2, scoring.GetOverallPosition(0));
            Assert.Equal(3, scoring.GetOverallPosition(3));

            scoring.RoundReset(4);
            scoring.SucceedPlayer(2);
            scoring.SucceedPlayer(0);
            // Player 2 now has 3 + 3 = 6, past the target of 5.
            Assert.Equal(2, scoring.GetWinner());
            Assert.Equal(0, scoring.GetPointsAllcation(3));
            Assert.Equal(3, scoring.GetCurrentOverallPosition(3));

            scoring.ResetScores();
            // ResetScores clears the running totals.
            Assert.Equal(0, scoring.GetTotalPoints(2));
        }
    }
}
