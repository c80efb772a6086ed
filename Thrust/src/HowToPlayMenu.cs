/*
 * Shows a two-page tips screen, loading both page textures up front and swapping the inherited
 * background texture as the player pages through. Back plays a sound and returns to the main menu.
 * A static count records how many times the screen has been constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Thrust
{
    public class HowToPlayMenu : IMenuScreen
    {
        private const int NUM_PAGES = 2;

        protected Texture2D[] OverlayImageTexture;
        protected int m_currentSelection;
        protected int m_highlightTimer = 0;

        private Texture2D[] m_pageImages;
        private uint m_currentPage = 0;

        static private int m_timesVisited = 0;

        public static int GetTimesVisited()
        {
            return m_timesVisited;
        }

        public HowToPlayMenu()
        {
            m_timesVisited++;   
        }

        ~HowToPlayMenu()
        {
        }

        public override void LoadContent()
        {
            m_pageImages = new Texture2D[NUM_PAGES];
            m_pageImages[0] = Game1.Instance.Content.Load<Texture2D>("textures\\Trails_tip1");
            m_pageImages[1] = Game1.Instance.Content.Load<Texture2D>("textures\\Trails_tip2");
            // m_currentPage is not reset here, so reloading content keeps the page being shown.
            backgroundTexture = m_pageImages[m_currentPage];

            base.LoadContent();
        }

        protected override void DrawInternal()
        {
        }

        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState newState = Game1.MenuState.MenuState_None; //"MenuState.None" indicates the menu isn't changing states
            
            if (PressedBack())
            {
                Thrust.Source.GameWork.Instance.SoundBank.PlayCue("MenuBack");
                // Returns before paging input is checked, so a page key pressed in the same frame
                // is ignored.
                return Game1.MenuState.MenuState_Main;
            }

            if (PressedSelect() || PressedRight())
            {
                m_currentPage = (m_currentPage + 1) % NUM_PAGES;
                backgroundTexture = m_pageImages[m_currentPage];
            }

            if (PressedLeft())
            {
                // The uint subtraction wraps 0 to 4294967295, and % 2 gives 1, so left from the
                // first page lands on the last; this relies on NUM_PAGES being 2.
                m_currentPage = (m_currentPage - 1) % NUM_PAGES;
                backgroundTexture = m_pageImages[m_currentPage];
            }

            return newState;
        }
    }
}
