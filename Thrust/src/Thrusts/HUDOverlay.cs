/*
 * Draws one pop-up texture at a time over the game, such as HUD notices and hints, centred on the
 * screen plus an offset. ShowOverlay loads the texture and restarts both a per-frame countdown and
 * the animation timer that Draw advances, stretching the image with a sine wobble. ShowHint does
 * the same only for hints the player has not disabled. It also lowers the wobble and sets the hint
 * flag, so PauseGame reports true while the hint shows. Update then lets the player dismiss a hint
 * with select, or with X, which also disables that hint.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Thrusts
{
    class HudOverlay
    {
        /// <summary>
        /// Created on first use of the class, so Game1.Instance, its content manager and its
        /// graphics device must already exist.
        /// </summary>
        static private HudOverlay instance = new HudOverlay();
        private HudOverlay() 
        {
            // Loads the mask that is drawn behind hints and creates the sprite batch that Draw
            // uses.
            backgroundTexture = Thrust.Game1.Instance.Content.Load<Texture2D>("textures\\mask");
            spriteBatch = new SpriteBatch(Thrust.Game1.Instance.GraphicsDevice);
            m_texture = Thrust.Game1.Instance.Content.Load<Texture2D>("Textures\\hud_last_check");
            m_texture = Thrust.Game1.Instance.Content.Load<Texture2D>("Textures\\hud_wrong_way");
            m_texture = Thrust.Game1.Instance.Content.Load<Texture2D>("Textures\\hud_final_lap");
            m_texture = Thrust.Game1.Instance.Content.Load<Texture2D>("Textures\\hud_2_laps_left");
            m_texture = Thrust.Game1.Instance.Content.Load<Texture2D>("Textures\\hud_3_laps_left");
        }


        public static HudOverlay Instance
        {
            get { return instance; }
        }

        private const double INITIAL_SCALE = 1.0;
        protected Vector2 m_position = Vector2.Zero;
        protected Texture2D m_texture;
        protected double m_animation_timer;
        protected bool m_visible;
        /// <summary>
        /// Slows the cosine envelope, so the wobble phase lasts while timer * 0.3 &lt; π, about
        /// 10.5 timer units.
        /// </summary>
        protected double m_scale_mul = 0.3;
        protected double m_scale;

        /// <summary>
        /// Counted in Draw calls, not seconds.
        /// </summary>
        private const int VISIBLE_TIME = 120;

        //these are used when we have a more advanced overlay.
        protected Texture2D backgroundTexture;
        protected SpriteBatch spriteBatch;

        public bool PauseGame
        {
            get { return m_hint && m_visible; }
        }

        protected int m_visible_timer;
        protected string m_hint_string;
        public void ShowOverlay(string texture, float xPos, float yPos)
        {
            m_position.X = xPos;
            m_position.Y = yPos;

            m_texture = Thrust.Game1.Instance.Content.Load<Texture2D>(texture);
            m_animation_timer = 0.0;
            m_scale = INITIAL_SCALE;
            m_visible = true;
            m_visible_timer = VISIBLE_TIME;

            m_hint = false;
            m_popiness = 0.5;
        }

        protected bool m_hint;
        protected double m_popiness = 0.5;
        public void ShowHint(string texture, float xPos, float yPos)
        {
            if (!Thrust.Source.GameWork.Instance.PlayerData.IsHintDisabled(texture))
            {
                ShowOverlay(texture, xPos, yPos);

                m_hint = true;
                m_hint_string = texture;
                m_popiness = 0.02f;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (PauseGame)
            {
                if (Thrust.IMenuScreen.PressedSelect())
                {
                    Thrust.Source.GameWork.Instance.SoundBank.PlayCue("MenuOK");
                    m_visible = false;
                }

                if (Thrust.IMenuScreen.PressedX())
                {
                    Thrust.Source.GameWork.Instance.SoundBank.PlayCue("MenuBack");
                    Thrust.Source.GameWork.Instance.PlayerData.DisableHint(m_hint_string);
                    m_visible = false;
                }
            }
        }

        public void Draw(GameTime gameTime)
        {
            if (m_visible && (m_texture != null))
            {
                // value falls from 1 to 0 as timer * m_scale_mul goes from 0 to π, damping the
                // wobble. Example: timer 1.5 with popiness 0.5 gives value ≈ 0.95 and
                // DISTORTION_MAX ≈ 1 + 0.95 * 0.997 * 0.5 ≈ 1.47.
                double value = (Math.Cos(m_animation_timer * m_scale_mul) + 1.0) / 2.0;

                double DISTORTION_MAX = 1.0;

                if (m_visible_timer > 0)
                {
                    if (m_animation_timer * m_scale_mul < Math.PI)
                    {
                        DISTORTION_MAX += value * (Math.Sin(m_animation_timer) * m_popiness);
                        // Together with the step below, the timer advances 0.2 per frame during
                        // the wobble.
                        m_animation_timer += 0.1;
                    }
                }
                else
                {
                    // After the countdown the size is scaled by cos(timer). When the timer passes
                    // π it resets, and a non-hint overlay is hidden.
                    if (m_animation_timer > Math.PI)
                    {
                        m_animation_timer = 0;

                        if (!m_hint)
                            m_visible = false;
                    }
                    DISTORTION_MAX *= Math.Cos(m_animation_timer);
                }

                m_animation_timer += 0.1;


                // The drawn size is the texture size times DISTORTION_MAX, divided by 1.5. A
                // 300-wide texture at 1.0 is 200 wide and, with xPos 0 on a 1280-wide viewport,
                // starts at 640 - 100 = 540.
                Rectangle rect = new Rectangle(0, 0, (int)((m_texture.Width * DISTORTION_MAX) / 1.5), (int)((m_texture.Height * DISTORTION_MAX) / 1.5));

                rect.X = Thrust.Game1.Instance.GraphicsDevice.Viewport.Width / 2 + (int)m_position.X - rect.Width / 2;
                rect.Y = Thrust.Game1.Instance.GraphicsDevice.Viewport.Height / 2 + (int)m_position.Y - rect.Height / 2;


                spriteBatch.Begin();
                // Hints get the full-screen mask behind them.
                if (m_hint)
                {
                    // background overlay
                    Rectangle r = new Rectangle(0, 0, Thrust.Game1.Instance.GraphicsDevice.Viewport.Width, Thrust.Game1.Instance.GraphicsDevice.Viewport.Height);
                    spriteBatch.Draw(backgroundTexture, r, null, Color.White);

                }
                spriteBatch.Draw(m_texture, rect, Color.White);
                spriteBatch.End();

                // Counts VISIBLE_TIME down once per drawn frame; once it is spent, the animation
                // timer is set back to zero every frame.
                if (m_visible_timer <= 0)
                {
                    m_animation_timer = 0;
                }
                else
                {
                    --m_visible_timer;
                }
            }



        }


    }
}
