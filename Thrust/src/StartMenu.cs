/*
 * Shows the main menu's six entries in a column and turns pad input into the next menu state. Any
 * pad can choose. The pad that selects becomes the active player, and its saved settings are
 * loaded and applied before the chosen state is returned. Entry text and destination share an
 * index across two parallel arrays. Choosing time trial or multiplayer also sets the game mode,
 * which the level select reads when it is built.
 */
namespace Thrust
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Thrust.Source;

    /// <summary>
    /// The main menu
    /// </summary>
    public class StartMenu : IMenuScreen
    {
        protected int m_currentSelection;

        /// <summary>
        /// Must keep the same length and order as m_states, since one selection index serves both
        /// arrays.
        /// </summary>
        protected string[] m_strings = 
        {
            "Time Trial",
            "Multiplayer",
            "Turns",
            "How To Play",
            "Credits",
            "Exit",
        };

        /// <summary>
        /// Exit leads to the upsell screen, which the update below keeps only in trial mode.
        /// </summary>
        protected Game1.MenuState[] m_states =
        {
            Game1.MenuState.MenuState_TierLevelSelect,
            Game1.MenuState.MenuState_MultiPlayerSelect,
            Game1.MenuState.MenuState_TurnsMode,
            Game1.MenuState.MenuState_HowToPlay,
            Game1.MenuState.MenuState_Credits,
            Game1.MenuState.MenuState_Upsell,
        };

        protected override void DrawInternal()
        {
            // The left edge sits a seventh of the way across, and the first entry a third of the
            // way down. Each later entry is one font line lower.
            Vector2 pos = new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width / 7, Game1.Instance.GraphicsDevice.Viewport.Height / 3.0f);

            for (int i = 0; i < m_strings.Length; i++)
            {
                spriteBatch.DrawString(Game1.Instance.electrofied, m_strings[i], new Vector2(pos.X, pos.Y + (Game1.Instance.electrofied.LineSpacing * i)),
                    i == m_currentSelection ? Game1.Instance.SelectedColour : GameConstants.BUTTON_UNSELECTED);
            }
        }

        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState ret = Game1.MenuState.MenuState_None;
            PlayerIndex who = Game1.Instance.ActivePlayer;

            // who is passed by ref to each AnyPressed check. The value it holds after a select
            // press is taken as the pad that chose.
            if (AnyPressedSelect(ref who))
            {
                GameWork.Instance.SoundBank.PlayCue("MenuOK");

                // the pad that chose becomes the active player, with its own settings
                Game1.Instance.ActivePlayer = who;
                GameWork.Instance.LoadPlayerData(who);
                GameWork.Instance.ApplyPlayerData();

                ret = m_states[m_currentSelection];
                // Select is handled before movement, so it acts on the entry highlighted at the
                // end of the previous frame.
                switch (ret)
                {
                    case Game1.MenuState.MenuState_TierLevelSelect:
                        GameWork.Instance.Options.GameMode = GameWork.OptionsData.GameModeType.GAMEMODE_TIME_TRIAL;
                        break;
                    case Game1.MenuState.MenuState_MultiPlayerSelect:
                        GameWork.Instance.Options.GameMode = GameWork.OptionsData.GameModeType.GAMEMODE_HUSTLE;
                        break;
                    case Game1.MenuState.MenuState_Upsell:
                        // Outside trial mode Exit quits at once, and None keeps this menu from
                        // switching state in the meantime.
                        if (!Guide.IsTrialMode)
                        {
                            Game1.Instance.Exit();
                            ret = Game1.MenuState.MenuState_None;
                        }
                        break;
                }
            }

            // Down and up are both checked each frame, so pressing both in one frame leaves the
            // selection where it was.
            if (AnyPressedDown(ref who))
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection++;
            }

            if (AnyPressedUp(ref who))
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection--;
            }

            // Wraps both ways. From 0, up gives -1, plus 6 makes 5, the last entry. From 5, down
            // gives 6, and 6 % 6 is 0.
            if (m_currentSelection < 0)
            {
                m_currentSelection += m_strings.Length;
            }
            m_currentSelection %= m_strings.Length;

            return ret;
        }
    }
}
