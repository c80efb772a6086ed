/*
 * Lists every level of every tier under its tier's heading and lets the player pick one. The
 * constructor flattens the tiers into two parallel lists, each entry's tier and the entry itself,
 * so one selection index runs over all shown levels. In multiplayer mode it drops
 * single-player-only levels. Choosing a level stores its file name in GameWork and returns the
 * restart state. Back returns to the main menu.
 */
namespace Thrust
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Thrust.Source;

    /// <summary>
    /// The level select: the tiers and their levels
    /// </summary>
    public class TierLevelSelect : IMenuScreen
    {
        protected int m_currentSelection;

        // the tier of each level listed, and the level
        private List<Tiers.TierRecord> m_tierOf = new List<Tiers.TierRecord>();
        private List<Tiers.LevelInfo> m_levels = new List<Tiers.LevelInfo>();

        /// <summary>
        /// The game mode must be set before this screen is built, since it is read only here.
        /// </summary>
        public TierLevelSelect()
        {
            // the trial's tiers in trial mode
            Tiers.Instance.ReloadTiers();

            bool multiplayer = GameWork.Instance.Options.GameMode == GameWork.OptionsData.GameModeType.GAMEMODE_HUSTLE;
            foreach (Tiers.TierRecord tier in Tiers.Instance.GetTiers())
            {
                foreach (Tiers.LevelInfo level in tier.Levels)
                {
                    // A level is dropped only when both hold: the mode is multiplayer and the
                    // level is single-player-only.
                    if (!(multiplayer && level.SinglePlayerOnly))
                    {
                        m_tierOf.Add(tier);
                        m_levels.Add(level);
                    }
                }
            }
        }

        protected override void DrawInternal()
        {
            // Starts an eighth of the way down, higher than the main menu, leaving room for
            // headings and levels.
            Vector2 pos = new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width / 7, Game1.Instance.GraphicsDevice.Viewport.Height / 8.0f);
            Tiers.TierRecord tier = null;

            for (int i = 0; i < m_levels.Count; i++)
            {
                // A heading is drawn each time the tier differs from the previous entry's. A tier
                // whose levels were all dropped therefore gets no heading. Each tier's levels sit
                // together because of the constructor's order.
                if (m_tierOf[i] != tier)
                {
                    tier = m_tierOf[i];
                    spriteBatch.DrawString(Game1.Instance.electrofied, tier.Name, pos, GameConstants.BUTTON_TITLE);
                    pos.Y += Game1.Instance.electrofied.LineSpacing;
                }

                // Levels are indented 40 pixels past their heading. The selection index counts
                // list entries, not screen lines.
                spriteBatch.DrawString(Game1.Instance.electrofied, m_levels[i].Name, new Vector2(pos.X + 40, pos.Y),
                    i == m_currentSelection ? Game1.Instance.SelectedColour : GameConstants.BUTTON_UNSELECTED);
                pos.Y += Game1.Instance.electrofied.LineSpacing;
            }
        }

        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState ret = Game1.MenuState.MenuState_None;

            // Back is checked first and returns at once, so a select in the same frame is ignored.
            if (PressedBack())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuBack");
                return Game1.MenuState.MenuState_Main;
            }

            // With no levels listed, select does nothing instead of indexing an empty list.
            if (PressedSelect() && m_levels.Count > 0)
            {
                GameWork.Instance.SoundBank.PlayCue("MenuOK");
                GameWork.Instance.m_currentLevel = m_levels[m_currentSelection].FileName;
                return Game1.MenuState.MenuState_RestartLevel;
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

            // Wrapping is skipped for an empty list, as % by zero throws. With 4 levels, up from 0
            // gives -1 + 4 = 3.
            if (m_levels.Count > 0)
            {
                if (m_currentSelection < 0)
                {
                    m_currentSelection += m_levels.Count;
                }
                m_currentSelection %= m_levels.Count;
            }

            return ret;
        }
    }
}
