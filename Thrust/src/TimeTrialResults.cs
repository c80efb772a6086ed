/*
 * Shows the finished run's time, the top ten of the level's highscores and a five-item menu.
 * Choosing Enter Leaderboard sends the player to the profile select with the current name cleared.
 * On a later update, once a valid name is set, the time is submitted under it for the level and
 * the scores are saved, once only. The time is copied from GameWork when the screen is built, so
 * it stays fixed while the screen lives.
 */
namespace Thrust
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Thrust.Source;

    /// <summary>
    /// The leaderboard at a time trial's end: the time and the level's highscores
    /// </summary>
    public class TimeTrialResults : IMenuScreen
    {
        private const int NUM_SCORES_SHOWN = 10;

        protected int m_currentSelection;
        private float m_time;
        /// <summary>
        /// Set when Enter Leaderboard is chosen; together with m_submitted it lets the submit below
        /// run only once.
        /// </summary>
        private bool m_enteredLeaderboard = false;
        private bool m_submitted = false;

        /// <summary>
        /// Must keep the same length and order as m_states, since one selection index serves both
        /// arrays.
        /// </summary>
        protected string[] m_strings = 
        {
            "Enter Leaderboard",
            "Continue",
            "Restart Level",
            "Level Select",
            "Quit",
        };

        protected Game1.MenuState[] m_states =
        {
            Game1.MenuState.MenuState_ProfileSelect,
            Game1.MenuState.MenuState_ContinueGame,
            Game1.MenuState.MenuState_RestartLevel,
            Game1.MenuState.MenuState_LevelSelect,
            Game1.MenuState.MenuState_Main,
        };

        public TimeTrialResults()
        {
            m_time = GameWork.Instance.RoundTime;
        }

        public override void LoadContent()
        {
            // The mask texture is set as this screen's background before the base loading runs.
            backgroundTexture = Game1.Instance.Content.Load<Texture2D>("textures\\mask");
            base.LoadContent();
        }

        protected override void DrawInternal()
        {
            float x = Game1.Instance.GraphicsDevice.Viewport.Width / 7;
            float y = Game1.Instance.GraphicsDevice.Viewport.Height / 10.0f;
            int lineSpacing = Game1.Instance.electrofied.LineSpacing;

            // The time is shown to two decimals: 63.456 seconds reads "Time: 63.46".
            spriteBatch.DrawString(Game1.Instance.electrofied_big, "Time: " + m_time.ToString("0.00"), new Vector2(x, y), GameConstants.BUTTON_TITLE);
            y += Game1.Instance.electrofied_big.LineSpacing;

            int place = 1;
            // Scores appear in the order LevelHighScores gives them. Places count from 1, stop
            // after 10, and local scores are drawn in yellow.
            foreach (ThrustsHighscore score in GameWork.Instance.LevelHighScores)
            {
                if (place > NUM_SCORES_SHOWN)
                    break;

                spriteBatch.DrawString(Game1.Instance.electrofied, place + ". " + score.Name + " " + score.Score.ToString("0.00"),
                    new Vector2(x, y), score.IsLocal ? Color.Yellow : GameConstants.BUTTON_UNSELECTED);
                y += lineSpacing;
                place++;
            }

            // The menu starts halfway down and 60% of the way across, to the right of the scores.
            y = Game1.Instance.GraphicsDevice.Viewport.Height * 0.5f;
            for (int i = 0; i < m_strings.Length; i++)
            {
                spriteBatch.DrawString(Game1.Instance.electrofied, m_strings[i], new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * 0.6f, y + lineSpacing * i),
                    i == m_currentSelection ? Game1.Instance.SelectedColour : GameConstants.BUTTON_UNSELECTED);
            }
        }

        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState ret = Game1.MenuState.MenuState_None;

            // back from the profile select: the time goes in once, under the profile chosen
            if (m_enteredLeaderboard && !m_submitted && GameWork.Instance.CurrentPlayerName != GameWork.INVALID_PLAYER_NAME)
            {
                // Set before submitting so that no later frame submits again.
                m_submitted = true;
                GameWork.Instance.SubmitScore(GameWork.Instance.CurrentPlayerName, GameWork.Instance.Level.ToString(), m_time);
                GameWork.Instance.SaveScores(false);
            }

            if (PressedSelect())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuOK");
                ret = m_states[m_currentSelection];

                // After a submit, choosing Enter Leaderboard again stays on this screen. The name
                // is still cleared, but m_submitted blocks any second submit.
                if (ret == Game1.MenuState.MenuState_ProfileSelect)
                {
                    if (m_submitted)
                        ret = Game1.MenuState.MenuState_None;

                    // only a profile chosen now counts
                    m_enteredLeaderboard = true;
                    // Clearing the name means a name left over from before can't be taken for this
                    // run.
                    GameWork.Instance.CurrentPlayerName = GameWork.INVALID_PLAYER_NAME;
                }
            }

            if (PressedDown())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection++;
            }

            if (PressedUp())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection--;
            }

            // Wraps both ways: with five entries, up from 0 gives 4, and down from 4 gives 5 % 5 =
            // 0.
            if (m_currentSelection < 0)
            {
                m_currentSelection += m_strings.Length;
            }
            m_currentSelection %= m_strings.Length;

            return ret;
        }
    }
}
