/*
 * Shows the multiplayer post-match menu and supplies a scrolling background grid of crosses.
 * MultiPlayerResults flags a score save when built and performs it on its first update. It then
 * moves a wrapping cursor over four options and returns the paired menu state when Select is
 * pressed. BackgroundGrid keeps a scroll offset inside one 48-pixel cell and redraws a fixed block
 * of crosses shifted by it, fading the outer rows and columns so the scroll looks endless.
 */
namespace Thrust
{
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    using Thrust.Source;

    class MultiPlayerResults : IMenuScreen
    {
        protected int m_currentSelection;

        protected string[] m_strings = 
        {
            "Continue",
            "Restart Level" ,
            "Level Select",
            "Quit",
        };

        /// <summary>
        /// Parallel to m_strings: entry n is returned when option n is chosen, so both arrays need
        /// the same length and order.
        /// </summary>
        protected Game1.MenuState[] m_states =
        {
            Game1.MenuState.MenuState_ContinueGame,
            Game1.MenuState.MenuState_RestartLevel,
            Game1.MenuState.MenuState_LevelSelect,
            Game1.MenuState.MenuState_Main,
        };

        public MultiPlayerResults()
        {
            // Consumed by the first UpdateInternal call, so scores are saved once per instance of
            // this screen.
            GameWork.Instance.SaveRequired = true;
        }

        ~MultiPlayerResults()
        {
        }

        public override void LoadContent()
        {
            backgroundTexture = Game1.Instance.Content.Load<Texture2D>("textures\\mask");
            base.LoadContent();
        }

        protected override void DrawInternal()
        {
            Vector2 middle;

            Viewport viewPort = Game1.Instance.GraphicsDevice.Viewport;
            // DrawString places a string's top-left corner at this point, so each option starts at
            // mid-width, 11 line heights below the top fifth of the screen.
            middle = new Vector2(viewPort.Width / 2.0f, (Game1.Instance.GraphicsDevice.Viewport.Height / 5.0f) + (Game1.Instance.electrofied.LineSpacing * 11));

            for (int i = 0; i < m_strings.Length; i++)
            {
                if (i == m_currentSelection)
                    spriteBatch.DrawString(Game1.Instance.electrofied, m_strings[i], new Vector2(middle.X, middle.Y + (Game1.Instance.electrofied.LineSpacing * i)), Game1.Instance.SelectedColour);
                else
                    spriteBatch.DrawString(Game1.Instance.electrofied, m_strings[i], new Vector2(middle.X, middle.Y + (Game1.Instance.electrofied.LineSpacing * i)), GameConstants.BUTTON_UNSELECTED);
            }
        }

        
        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState ret = Game1.MenuState.MenuState_None;

            if (GameWork.Instance.SaveRequired)
            {
                GameWork.Instance.SaveRequired = false;
                GameWork.Instance.SaveScores(false);
            }

            // Select is tested before Up/Down, so a frame with both presses confirms the option
            // that was highlighted before the move.
            if (IMenuScreen.PressedSelect())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuOK");
                
                switch (m_states[m_currentSelection])
                {
                    default:
                        ret = m_states[m_currentSelection];
                        break;
                }
            }
            if (IMenuScreen.PressedDown())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection++;
            }

            if (IMenuScreen.PressedUp())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection--; 
            }
            // Wraps both ways: Up from 0 gives -1, and adding 4 makes it 3; Down from 3 gives 4,
            // and 4 % 4 is 0.
            if (m_currentSelection < 0)
            {
                m_currentSelection += m_strings.Length;
            }

            m_currentSelection %= m_strings.Length;
            return ret;
        }
    }

    /// <summary>
    /// Sizes are halved with a shift and the loops include both ends, so sizes 4 and 5 both give 5
    /// by 5 crosses, 48 pixels apart, centred on m_basePos.
    /// </summary>
    public class BackgroundGrid
    {
        private Texture2D m_gridTex;
        private Vector2 m_basePos = Vector2.Zero;
        private Vector2 m_offset = Vector2.Zero;
        private const float m_gridWidth = 48;
        private int m_sizeX = 8;
        private int m_sizeY = 8;

        public BackgroundGrid(Vector2 pos, int sizeX, int sizeY)
        {
            m_sizeX = sizeX;
            m_sizeY = sizeY;
            m_basePos = pos;
            m_gridTex = Game1.Instance.Content.Load<Texture2D>("Textures\\gridCross");
        }

        /// <summary>
        /// Wraps each axis into [0, 48): -10 becomes 38 through the while loop, and 60 becomes 12
        /// through the modulo.
        /// </summary>
        public void Offset(Vector2 offset)
        {
            m_offset += offset;
            while (m_offset.X < 0.0f)
                m_offset.X += m_gridWidth;
            while (m_offset.Y < 0.0f)
                m_offset.Y += m_gridWidth;

            m_offset.X %= m_gridWidth;
            m_offset.Y %= m_gridWidth;
        }

        public void Draw(SpriteBatch batch)
        {
            Vector2 pos = Vector2.Zero;
            Color col = Color.White;
            for (int i = -(m_sizeX >> 1); i <= (m_sizeX >> 1); ++i)
            {
                for (int j = -(m_sizeY >> 1); j <= (m_sizeY >> 1); ++j)
                {
                    // Reset for each cell so the alpha scaling of an edge cell does not carry into
                    // the next cell.
                    col = Color.White;
                    pos = new Vector2(i * m_gridWidth, j * m_gridWidth) + m_offset;
                    if (i == -(m_sizeX >> 1))
                    {
                        // At offset 12 the first column gets alpha 255*0.25 = 63 and the last
                        // column gets 255*0.75 = 191, with the byte cast truncating; corner cells
                        // are scaled on both axes.
                        col.A = (byte)(col.A * (m_offset.X / m_gridWidth));
                    }
                    if (i == (m_sizeX >> 1))
                    {
                        col.A = (byte)(col.A * (1.0f - (m_offset.X / m_gridWidth)));
                    }

                    if (j == -(m_sizeY >> 1))
                    {
                        col.A = (byte)(col.A * (m_offset.Y / m_gridWidth));
                    }

                    if (j == (m_sizeY >> 1))
                    {
                        col.A = (byte)(col.A * (1.0f - (m_offset.Y / m_gridWidth)));
                    }
                    batch.Draw(m_gridTex, m_basePos+pos, col);
                }
            }
        }
    }
}
