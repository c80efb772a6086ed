/*
 * Menu screen for choosing or creating a player profile. Row 0 is "Add New" and rows 1 to n are
 * the stored profile names, so m_currentSelection is one ahead of the name index. Choosing "Add
 * New" opens the on-screen keyboard asynchronously. Its callback only stores the text, and the
 * next UpdateInternal call checks the length, sets the current player, and adds and saves the
 * profile. Choosing a name or pressing back returns to the leaderboard when the game has ended,
 * and to the pause menu otherwise.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

using Thrust.Source;


namespace Thrust
{
    public class ProfileSelectMenu : IMenuScreen
    {
        protected int m_currentSelection;
        /// <summary>
        /// Name from the keyboard waiting for UpdateInternal to check it; null when no name is
        /// pending.
        /// </summary>
        string nameToVerify;
        /// <summary>
        /// True while the keyboard is open; UpdateInternal does nothing until the callback clears
        /// it.
        /// </summary>
        private bool m_showingInput;


        public ProfileSelectMenu()
        {
        }

        ~ProfileSelectMenu()
        {
        }

        public override void LoadContent()
        {
            backgroundTexture = Game1.Instance.Content.Load<Texture2D>("textures\\mask");
            base.LoadContent();
            // Profiles are loaded here so that DrawInternal and UpdateInternal have the name list.
            GameWork.Instance.LoadProfiles();
        }



        protected override void DrawInternal()
        {

            Viewport viewport = Game1.Instance.GraphicsDevice.Viewport;

            
            // Rows start 10% of the way down the screen, at one seventh of its width; the title
            // sits one line plus 10 pixels above them.
            float y = viewport.Height * 0.1f;
            float x = Game1.Instance.GraphicsDevice.Viewport.Width / 7;
            spriteBatch.DrawString(Game1.Instance.electrofied, "Select your profile",
                new Vector2(x, y - Game1.Instance.electrofied.LineSpacing - 10),
                Color.Orange);


            spriteBatch.DrawString(Game1.Instance.electrofied, "Add New",
                new Vector2(x, y), m_currentSelection == 0 ? Game1.Instance.SelectedColour : GameConstants.BUTTON_UNSELECTED);
            y += Game1.Instance.electrofied.LineSpacing;


            // Names follow the "Add New" row, so name i is highlighted when the selection is i +
            // 1.
            List<string> names = GameWork.Instance.Profiles.m_names;

            for (int i = 0; i < names.Count; ++i )
            {
                if (i == m_currentSelection - 1)
                {
                    spriteBatch.DrawString(Game1.Instance.electrofied, names[i],
                        new Vector2(x, y + Game1.Instance.electrofied.LineSpacing * i), Game1.Instance.SelectedColour);
                }
                else
                {
                    spriteBatch.DrawString(Game1.Instance.electrofied, names[i],
                        new Vector2(x, y + Game1.Instance.electrofied.LineSpacing * i), GameConstants.BUTTON_UNSELECTED);
                }
            }


        }

        private void NameEntryCallback(IAsyncResult result)
        {

            // A null or unfinished result leaves nameToVerify unchanged. The flag below is cleared
            // either way, so the menu takes input again.
            if ((result) != null && result.IsCompleted)
            {
                string resultName = Guide.EndShowKeyboardInput(result);

                if (resultName != null)
                {
                    nameToVerify = resultName;
                }


            }



            m_showingInput = false;

        }


        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState returnValue = Game1.MenuState.MenuState_None;
            if (m_showingInput)
                return returnValue;
            if (nameToVerify != null)
            {
                // Names longer than NUM_CHARS_IN_NAME are rejected with a message box and the menu
                // stays open. nameToVerify is cleared in both cases, so each entry is handled only
                // once.
                if (nameToVerify.Length <= GameWork.NUM_CHARS_IN_NAME)
                {
                    GameWork.Instance.CurrentPlayerName = nameToVerify;
                    // The name becomes current even when AddName returns false; profiles are saved
                    // only when it returns true.
                    if (GameWork.Instance.Profiles.AddName(nameToVerify))
                    {
                        GameWork.Instance.SaveProfiles();
                    }


                    returnValue = Game1.Instance.State == Game1.GameState.END_GAME ? Game1.MenuState.MenuState_Leaderboard : Game1.MenuState.MenuState_Pause;

                    
                }
                else
                {
                    string[] options = { "OK" };
                    Guide.BeginShowMessageBox(PlayerIndex.One, "Invalid Name", "Your name must be no more than " + GameWork.NUM_CHARS_IN_NAME + "characters",
                                                new List<String>(options), 0, MessageBoxIcon.Error, null, null);
                }
                nameToVerify = null;
            }

            // Back, select and movement are all checked in the same frame, so a later check can
            // replace a menu state set by an earlier one.
            if (PressedBack() )
            {
                if (Game1.Instance.State == Game1.GameState.END_GAME)
                {
                    returnValue = Game1.MenuState.MenuState_Leaderboard;
                }
                else
                {
                    returnValue = Game1.MenuState.MenuState_Pause;
                }


            }

            if (PressedSelect())
            {

                if (m_currentSelection == 0)
                {
                    // The callback runs when the keyboard closes; until then m_showingInput makes
                    // UpdateInternal return early.
                    Guide.BeginShowKeyboardInput(Game1.Instance.ActivePlayer, "Name", "Enter Your Name (Max 15 Characters)", "", NameEntryCallback, null);
                    m_showingInput = true;
                }
                else
                {
                    int i = m_currentSelection - 1;
                    GameWork.Instance.CurrentPlayerName = GameWork.Instance.Profiles.m_names[i];


                    if (Game1.Instance.State == Game1.GameState.END_GAME)
                    {
                        returnValue = Game1.MenuState.MenuState_Leaderboard;
                    }
                    else
                    {
                        returnValue = Game1.MenuState.MenuState_Pause;
                    }
                }


            }


            if (PressedDown())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                // The upper bound is the name count, which is the index of the last name row; with
                // 3 names the selection runs from 0 to 3. The sound plays even at a bound.
                if (m_currentSelection < GameWork.Instance.Profiles.m_names.Count + 1 - 1)
                {
                    m_currentSelection++;
                }

            }

            if (PressedUp())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                if (m_currentSelection > 0)
                {
                    m_currentSelection--;
                }
            }

            return returnValue;
        }
    }
}
