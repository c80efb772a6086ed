/*
 * Runs the multiplayer setup screen, where each controller joins and adjusts its own settings
 * before play. Each of up to four pads (two in trial mode) owns one quarter of the screen, found
 * by indexing the offset tables with the pad number. A connected pad that has not joined sees a
 * join prompt, and a disconnected pad sees a flashing notice. Once a pad joins, X cycles its
 * control mode, Y toggles rumble, Up/Down moves its own cursor, and its Thrustman preview is
 * updated and drives the scroll of its BackgroundGrid. Start or Back from any pad stops all
 * vibration, destroys all four previews and returns the next menu state; joined flags are kept in
 * GameWork rather than in this screen.
 */
namespace Thrust
{
    using System;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.GamerServices;
    using Thrust.Source;

    class MultiPlayerSelect : IMenuScreen
    {
        protected Texture2D[] OverlayImageTexture;
        protected Texture2D[] ArrowImageTexture;

        protected string[] m_StaticStrings = 
        {
            "Player Select",
            "Control Style",
            "Control Rumble"
        };

        protected Vector2[] m_StaticPositions = 
        {
            new Vector2(0.5f, 0.1f),
            new Vector2(0.15f, 0.4f),
            new Vector2(0.15f, 0.55f)
        };

        /// <summary>
        /// These are the rows a joined player's cursor moves over. UpdateInternal accepts X and Y
        /// only while the selected row starts with "[cm_", which both entries do.
        /// </summary>
        protected string[] m_strings = 
        {
            "[cm_Control]",
            "[cm_Rumble]"
        };

        //List of states for corresponding strings
        protected Game1.MenuState[] m_states = 
        {
            Game1.MenuState.MenuState_None,
            Game1.MenuState.MenuState_None
        };

        //List of images for corresponding points on the screen
        protected string[] m_Images = 
        {
            "",
        };

        /// <summary>
        /// Top-left of each player's quarter as fractions of the viewport. Text adds small
        /// fractions to these, so pad 3's labels start at (0.6, 0.6) of the screen.
        /// </summary>
        protected Vector2[] m_playerOffsets = 
        {
            new Vector2(0.0f, 0.0f),
            new Vector2(0.5f, 0.0f),
            new Vector2(0.0f, 0.5f),
            new Vector2(0.5f, 0.5f)
        };

        /// <summary>
        /// World positions of the four preview models, indexed by pad; pads 0 and 1 share one
        /// height and pads 2 and 3 another, mirroring the quadrant rows.
        /// </summary>
        protected Vector3[] m_playerModelOffsets = 
        {
            new Vector3(-140, 200, 250),
            new Vector3(410, 200, 250),
            new Vector3(-140, -100, 250),
            new Vector3(410, -100, 250)
        };

        /// <summary>
        /// Pixel base positions handed to each pad's BackgroundGrid, around which its crosses are
        /// centred.
        /// </summary>
        protected Vector2[] m_gridOffsets = 
        {
            new Vector2(450, 90),
            new Vector2(1090, 90),
            new Vector2(450, 450 + 0.5f),
            new Vector2(1090 + 0.5f, 450 + 0.5f)
        };

        /// <summary>
        /// One cursor per pad, each wrapped independently into 0..1 by UpdateInternal.
        /// </summary>
        protected int[] m_currentSelection;

        Texture2D m_YButton;
        Texture2D m_XButton;
        Texture2D m_joinButton;
        
        Thrustman[] player;

        /// <summary>
        /// Bounds every draw, update and Start/Back loop over pads, so pads at or above it never
        /// join or show; previews and grids are still built for all four.
        /// </summary>
        int m_maxPlayers = 4;

        public MultiPlayerSelect()
        {   
            player = new Thrustman[4];
            m_currentSelection = new int[4];

            for (int i = 0; i < 4; ++i)
            {
                // A preview is built for every pad index regardless of the trial limit, which lets
                // StopSounds and the Start/Back handlers loop over all four.
                player[i] = new Thrustman(i, Player.Team.TEAM_BLUE, (PlayerIndex)i, true);
                player[i].SetPosition(m_playerModelOffsets[i]);
                m_currentSelection[i] = 0;

                // m_grids is declared further down, but field initializers run before the
                // constructor body, so the array already exists here. Asking for 4 by 4 yields a 5
                // by 5 block of crosses.
                m_grids[i] = new BackgroundGrid(m_gridOffsets[i], 4, 4);
            }

            GameWork.Instance.m_deathMatch = false;
            if (Guide.IsTrialMode)
            {
                m_maxPlayers = 2;
            }
        }

        ~MultiPlayerSelect()
        {
        }
        
        BackgroundGrid[] m_grids = new BackgroundGrid[4];

        public override void LoadContent()
        {
            for (int i = 0; i < 4; ++i)
            {
                player[i].LoadContent(Game1.Instance.Content);
            }
            
            // Joined flags are cleared only when this screen is not the pause menu, so opening it
            // mid-game keeps every pad that already joined.
            if (!Game1.Instance.IsPauseMenu(this))
            {
                for (int i = 0; i < 4; ++i)
                {
                    GameWork.Instance.m_playersJoined[i] = false;
                }
            }

            // Sized by m_strings but filled from m_Images; an empty image name is skipped and
            // leaves its slot null.
            OverlayImageTexture = new Texture2D[m_strings.Length];
            for (int i = 0; i < m_Images.Length; ++i)
            {
                if (!m_Images[i].Equals(""))
                {
                    OverlayImageTexture[i] = Game1.Instance.Content.Load<Texture2D>("textures\\" + m_Images[i]);
                }
            }

            ArrowImageTexture = new Texture2D[4];
            ArrowImageTexture[0] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_left_red");
            ArrowImageTexture[1] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_right_red");
            ArrowImageTexture[2] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_left_yellow");
            ArrowImageTexture[3] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_right_yellow");

            m_joinButton = Game1.Instance.Content.Load<Texture2D>("textures\\pressAToJoin");
            m_YButton = Game1.Instance.Content.Load<Texture2D>("textures\\y_change");
            m_XButton = Game1.Instance.Content.Load<Texture2D>("textures\\x_change");

            backgroundTexture = Game1.Instance.Content.Load<Texture2D>("textures\\Trails_multi");

            base.LoadContent();
        }

        protected override void DrawInternal()
        {
            for (int j = 0; j < m_maxPlayers; ++j)
            {
                if (GamePad.GetState((PlayerIndex)j).IsConnected)
                {
                    if (GameWork.Instance.m_playersJoined[j])
                    {
                        // Both value blocks below test the same i, so of the two passes exactly
                        // one draws the control mode, the rumble value and both button hints. The
                        // two labels are drawn on every pass at the same spot.
                        for (int i = 0; i < m_strings.Length; i++)
                        {
                            // Draw Text
                            spriteBatch.DrawString(Game1.Instance.electrofied,
                                "Control Type",
                                new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X),
                                            Game1.Instance.GraphicsDevice.Viewport.Height * (0.1f + m_playerOffsets[j].Y)),
                                GameConstants.BUTTON_UNSELECTED);

                            if (i == m_currentSelection[j])
                            {
                                // A mode value not listed in these cases draws no value text.
                                switch (GameWork.Instance.Options.GetControlMode(j))
                                {
                                    case GameWork.OptionsData.ControlModeType.TRIGGERS_NORMAL:
                                        spriteBatch.DrawString(Game1.Instance.electrofied,
                                            "Straight",
                                            new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X),
                                                        Game1.Instance.GraphicsDevice.Viewport.Height * (0.1f + m_playerOffsets[j].Y) + Game1.Instance.electrofied.LineSpacing),
                                            Color.Red);
                                        break;
                                    case GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED:
                                        spriteBatch.DrawString(Game1.Instance.electrofied,
                                            "Reversed",
                                            new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X),
                                                        Game1.Instance.GraphicsDevice.Viewport.Height * (0.1f + m_playerOffsets[j].Y) + Game1.Instance.electrofied.LineSpacing),
                                            Color.Red);
                                        break;
                                    case GameWork.OptionsData.ControlModeType.STICK_MODE:
                                        spriteBatch.DrawString(Game1.Instance.electrofied,
                                            "Stick",
                                            new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X),
                                                        Game1.Instance.GraphicsDevice.Viewport.Height * (0.1f + m_playerOffsets[j].Y) + Game1.Instance.electrofied.LineSpacing),
                                            Color.Red);
                                        break;
                                }

                                // The X-button hint sits 30 pixels left of the value line and 30
                                // pixels below it.
                                spriteBatch.Draw(m_XButton,
                                    new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X) - 30,
                                                Game1.Instance.GraphicsDevice.Viewport.Height * (0.1f + m_playerOffsets[j].Y) + Game1.Instance.electrofied.LineSpacing + 30),
                                    Color.White);
                            }

                            // Draw Text
                            spriteBatch.DrawString(Game1.Instance.electrofied,
                                "Rumble State",
                                new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X),
                                            Game1.Instance.GraphicsDevice.Viewport.Height * (0.25f + m_playerOffsets[j].Y)),
                                Color.Yellow);

                            if (i == m_currentSelection[j])
                            {
                                string st = GameWork.Instance.Options.GetControlRumble(j) ? "On" : "Off";

                                spriteBatch.DrawString(Game1.Instance.electrofied,
                                    st,
                                    new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width*(0.1f + m_playerOffsets[j].X),
                                                Game1.Instance.GraphicsDevice.Viewport.Height*(0.25f + m_playerOffsets[j].Y) + Game1.Instance.electrofied.LineSpacing),
                                    Game1.Instance.SelectedColour);

                                spriteBatch.Draw(m_YButton,
                                    new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X) - 30,
                                                Game1.Instance.GraphicsDevice.Viewport.Height * (0.25f + m_playerOffsets[j].Y) + Game1.Instance.electrofied.LineSpacing + 30),
                                    Color.White);
                            }

                            // Trims the name one trailing character at a time until its rendered
                            // width is within 15% of the viewport width, then appends "..." if
                            // anything was cut. On a 1280-pixel-wide viewport the limit is 192
                            // pixels, measured before the ellipsis is added.
                            string name = GameWork.Instance.GetPlayerName(j);
                            bool trimmed = false;
                            const float maxNameSize = 0.15f;
                            while(Game1.Instance.electrofied.MeasureString(name).X > Game1.Instance.GraphicsDevice.Viewport.Width * maxNameSize)
                            {
                                trimmed = true;
                                name = name.Remove(name.Length - 1, 1);
                            }
                            if (trimmed)
                            {
                                name += "...";
                            }

                            // The name colour comes from the per-pad colour table, indexed by pad
                            // number.
                            spriteBatch.DrawString(Game1.Instance.electrofied,
                                name,
                                new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.31f + m_playerOffsets[j].X),
                                            Game1.Instance.GraphicsDevice.Viewport.Height * (0.32f + m_playerOffsets[j].Y)),
                                Game1.Instance.multiColor[j]);
                        }
                    }
                    else
                    {
                        Viewport viewPort = Game1.Instance.GraphicsDevice.Viewport;
                        // The join prompt sits 20 pixels right of and 60 pixels below the
                        // quarter's 10%/10% text anchor.
                        Vector2 pos = new Vector2((viewPort.Width * (0.1f + m_playerOffsets[j].X)) + 20, Game1.Instance.GraphicsDevice.Viewport.Height * (0.1f + m_playerOffsets[j].Y) + 60);
                        spriteBatch.Draw(m_joinButton,
                            pos,
                            Color.White);
                    }
                }
                else
                {
                    // Toggles every half second: an m_flashTimer of 0.7 gives 1 (odd, shown) and
                    // 1.2 gives 2 (even, hidden).
                    if (((int)(m_flashTimer / 0.5f)) % 2 != 0)
                    {
                        spriteBatch.DrawString(Game1.Instance.electrofied,
                            "Connect Controller!",
                            new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width * (0.1f + m_playerOffsets[j].X),
                                        Game1.Instance.GraphicsDevice.Viewport.Height * (0.25f + m_playerOffsets[j].Y)),
                            Color.LightGray);
                    }
                }
            }
        }
        /// <summary>
        /// Grids are drawn in their own sprite batch, and that batch is ended before the previews
        /// draw, so the models render after the grids.
        /// </summary>
        protected override void DrawInternalAfter()
        {
            this.spriteBatch.Begin();
            for (int i = 0; i < m_maxPlayers; ++i)
            {
                // only show grids if connected.
                if (GamePad.GetState((PlayerIndex)i).IsConnected && GameWork.Instance.m_playersJoined[i])
                {
                    m_grids[i].Draw(this.spriteBatch);
                }
            }
            this.spriteBatch.End();

            for (int i = 0; i < m_maxPlayers; ++i)
            {
                if (GamePad.GetState((PlayerIndex)i).IsConnected && GameWork.Instance.m_playersJoined[i])
                {
                    player[i].Draw();
                }
            }
            base.DrawInternalAfter();
        }

        /// <summary>
        /// Left empty; this screen stops vibration itself when Start or Back is pressed.
        /// </summary>
        protected override void KillVibes()
        {
        }

        public override void StopSounds()
        {
            // Loops over all four previews, including pads beyond the trial limit.
            for (int i = 0; i < 4; ++i)
            {
                if (player[i] != null)
                {
                    player[i].StopSounds();
                }
            }
        }

        /// <summary>
        /// Seconds since this screen began updating; it is read only to time the flashing of the
        /// disconnected-pad notice.
        /// </summary>
        float m_flashTimer = 0.0f;
        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState ret = Game1.MenuState.MenuState_None;

            m_flashTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < m_maxPlayers; ++i)
            {
                if (GamePad.GetState((PlayerIndex)i).IsConnected)
                {
                    if (GameWork.Instance.m_playersJoined[i])
                    {
                        // True for both rows of m_strings, so X and Y take effect whichever row is
                        // highlighted.
                        if (m_strings[m_currentSelection[i]].StartsWith("[cm_"))
                        {
                            if (PressedX((PlayerIndex)i))
                            {
                                // Advances the mode by one enum step; a result at or past
                                // MODE_TOTAL is replaced with TRIGGERS_REVERSED before the next
                                // frame reads it.
                                GameWork.Instance.Options.SetControlMode(i, GameWork.Instance.Options.GetControlMode(i) + 1);
                                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                                if ((int)GameWork.Instance.Options.GetControlMode(i) >= (int)GameWork.OptionsData.ControlModeType.MODE_TOTAL)
                                    GameWork.Instance.Options.SetControlMode(i, GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED);
                            }

                            if (PressedY((PlayerIndex)i))
                            {
                                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                                GameWork.Instance.Options.SetControlRumble(i, !GameWork.Instance.Options.GetControlRumble(i));
                            }
                        }


                        if (PressedDown((PlayerIndex)i))
                        {
                            GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                            m_currentSelection[i] ++;
                        }

                        if (PressedUp((PlayerIndex)i))
                        {
                            GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                            m_currentSelection[i] --;
                        }

                        // With two rows, Up from 0 gives -1, and adding 2 makes it 1; Down from 1
                        // gives 2, and 2 % 2 is 0.
                        if (m_currentSelection[i] < 0)
                        {
                            m_currentSelection[i] += m_strings.Length;
                        }

                        m_currentSelection[i] = m_currentSelection[i] % m_strings.Length;

                        // A preview updates only while its pad is connected and joined, so its
                        // grid stops scrolling otherwise.
                        player[i].Update(gameTime);

                        // Each frame the grid moves by the preview's velocity, with X negated and
                        // Y unchanged; Offset wraps the sum back into one 48-pixel cell.
                        m_grids[i].Offset(new Vector2(-player[i].Velocity.X, player[i].Velocity.Y));
                    }
                    else
                    {
                        // On the frame a pad joins, only this branch runs for it, so the same
                        // press cannot also move its cursor or change its settings.
                        if (PressedSelect((PlayerIndex)i))
                        {
                            GameWork.Instance.m_playersJoined[i] = true;
                        }
                    }
                }
            }
            // Checked for every pad index below m_maxPlayers, joined or not; the first pad that
            // presses Start or Back decides the result, and the method returns at once.
            for (int i = 0; i < m_maxPlayers; ++i)
            {
                if (PressedStart((PlayerIndex)i))
                {
                    GameWork.Instance.SoundBank.PlayCue("MenuOK");
                    // Vibration is stopped on all four pads, not only those below m_maxPlayers.
                    for (int j = 0; j < 4; j++)
                        GamePad.SetVibration((PlayerIndex)j, 0, 0);

                    // From the pause menu this returns to the state recorded as previous, except
                    // that a tier level select becomes the main menu. In this case both the MenuOK
                    // and MenuBack cues play.
                    if (Game1.Instance.IsPauseMenu(this))
                    {
                        GameWork.Instance.SoundBank.PlayCue("MenuBack");
                        ret = Game1.Instance.PreviousMenuState;
                        if (ret == Game1.MenuState.MenuState_TierLevelSelect)
                        {
                            ret = Game1.MenuState.MenuState_Main;
                        }
                    }
                    else
                    {
                        ret = Game1.MenuState.MenuState_LevelSelect;
                    }

                    // Every preview is destroyed before returning, whichever pad pressed Start.
                    for (int j = 0; j < 4; ++j)
                    {
                        player[j].Destroy();
                    }

                    return ret;
                }
            
                // Back always leads to the main menu, even from the pause menu, and is checked
                // only when this pad did not press Start.
                if (PressedBack((PlayerIndex)i))
                {
                    GameWork.Instance.SoundBank.PlayCue("MenuBack");
                    ret = Game1.MenuState.MenuState_Main;

                    for(int j = 0; j < 4; ++ j)
                    {
                        GamePad.SetVibration((PlayerIndex)j, 0, 0);
                        player[j].Destroy();
                    }

                    return ret;
                }
            }
            // MenuState_None is returned when no pad pressed Start or Back this frame.
            return ret;
        }
    }
}
