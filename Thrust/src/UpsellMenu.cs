/*
 * Menu screen that plays an SWF upsell animation with a looping image-sequence video over it.
 * LoadContent builds the SWF renderer, loads the animation from the content root, loads the video
 * frames, and clears the background before the base setup. Each update plays the animation until
 * its last frame and advances the video. Select then plays a cue and starts a purchase for the
 * active player, while Back exits the game; the method always returns MenuState_None.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using SwfSharp;
using SwfSharp.XNA;
using Thrust.Source;

namespace Thrust
{
    //////////////////////////////////////////////////////////////
    // UpsellMenu 
    //////////////////////////////////////////////////////////////
    // shown at end of menu system
    //  

    public class UpsellMenu : IMenuScreen
    {
        protected Texture2D[] OverlayImageTexture;
        protected int m_currentSelection;

        private IRenderer m_upsellRenderer;
        private IRoot m_upsellAnimation;

        protected int m_highlightTimer = 0;

        public UpsellMenu() : base()
        {
        }

        ~UpsellMenu()
        {
        }

        public override void LoadContent()
        {
            m_upsellRenderer = new Renderer(Game1.Instance);

            m_upsellAnimation = SwfTemplate.LoadSwf(Path.Combine(Game1.Instance.Content.RootDirectory, "Upsells\\Upsell_Final.swf")).Create(m_upsellRenderer);

            // Four trailing zeros give four-digit frame names, and the frame changes every 2
            // updates, drawn at (640, 360) at 1.5 scale.
            m_video = new ImageSequence("Videos\\thruststrialsequence_0000", 2, new Vector2(640, 360), 1.5f);

            backgroundTexture = null;

            base.LoadContent();
        }

        protected override void DrawInternal()
        {
            m_upsellAnimation.Draw();

            m_video.Draw(spriteBatch);
        }
        private ImageSequence m_video;
        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            Game1.MenuState ret = Game1.MenuState.MenuState_None;

            // Clearing IsPlaying once the current frame is the last one holds the animation on its
            // final frame.
            m_upsellAnimation.IsPlaying = (m_upsellAnimation.CurrentFrame < m_upsellAnimation.Definition.Frames.Count - 1);
            m_video.Update(gameTime);
            m_upsellAnimation.Update(((float)gameTime.ElapsedGameTime.TotalSeconds));
            if (PressedSelect())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuBack");
                GameWork.Instance.PurchaseGame(Game1.Instance.ActivePlayer);
            }
            else if (PressedBack())
            {

                // Back leaves the whole game here rather than returning a menu state.
                Game1.Instance.Exit();
            }
            return ret;
        }
    }
}
