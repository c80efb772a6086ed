/*
 * Shows the credits background and, on each update, returns to the main menu when Back is pressed
 * or when a hidden controller input sequence is completed. UpdateInternal calls testUnlock once
 * per frame, and the field counter carries the sequence progress from one frame to the next.
 * Completing the sequence flips GameWork.Instance.easterTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Thrust.Source;
namespace Thrust {
	public class CreditsScreen : IMenuScreen {
		protected Texture2D[] OverlayImageTexture;
		private int counter = 0;

		protected string[] m_strings = { "Single", "Multi", "Options", "Credits", "Exit" };
		protected string[] m_Images = { "Timetrial", "multiplayer" };

		public CreditsScreen() {

		}

		~CreditsScreen() {

		}

		public override void LoadContent() {
			// The array has one slot per m_strings entry (five), but the loop fills only the first
			// two, from m_Images.
			OverlayImageTexture = new Texture2D[m_strings.Length];
			for (int i = 0; i < m_Images.Length; i++) {
				OverlayImageTexture[i] = Game1.Instance.Content.Load<Texture2D>("textures\\" + m_Images[i]);
			}
			backgroundTexture = Game1.Instance.Content.Load<Texture2D>("textures\\creditsp1");
			base.LoadContent();
		}
		protected override void DrawInternal() {
		}

		/// <summary>
		/// Advances one step per matching press: Up with the left trigger held between 0 and 0.5,
		/// then Down, Left, Right, Right, and finally Down with the trigger past 0.5.
		/// </summary>
		private bool testUnlock() {
			bool good = false;

			switch (counter) {
				case 0:
	                if (IMenuScreen.PressedUp() && IMenuScreen.GetLeftTrigger(PlayerIndex.One) > 0.0f && IMenuScreen.GetLeftTrigger(PlayerIndex.One) < 0.5f) {
	                    counter++;
						good = true;
					}
                    break;

                case 1:
                    if (IMenuScreen.PressedDown()) {
                        counter++;
						good = true;
					}
                    break;

                case 2:
                    if (IMenuScreen.PressedLeft()) {
                        counter++;
						good = true;
					}
                    break;

                case 3:
                    if (IMenuScreen.PressedRight()) {
                        counter++;
						good = true;
					}
                    break;

                case 4:
                    if (IMenuScreen.PressedRight()) {
                        counter ++;
						good = true;
					}
                    break;

                case 5:
					if(IMenuScreen.PressedDown() && IMenuScreen.GetLeftTrigger(PlayerIndex.One) > 0.5f) {
						GameWork.Instance.easterTime = !GameWork.Instance.easterTime;
						return true;
					}
					break;
            }

			// Any direction press that did not advance the sequence restarts it from step 0, so a
			// wrong press at step 3 means starting over with Up.
			if (!good) {
		        if (IMenuScreen.PressedLeft() || IMenuScreen.PressedRight() || IMenuScreen.PressedUp() || IMenuScreen.PressedDown()) {
		                counter = 0;
		        }
			}

			return false;
		}

		protected override Game1.MenuState UpdateInternal(GameTime gameTime) {
			Game1.MenuState newState = Game1.MenuState.MenuState_None;

            // Short-circuit order means testUnlock is not evaluated on a frame where Back is
            // pressed, so the sequence neither advances nor resets on that frame.
            if(IMenuScreen.PressedBack() || testUnlock()) {
				GameWork.Instance.SoundBank.PlayCue("MenuBack");
				return Game1.MenuState.MenuState_Main;
			}

			IMenuScreen.PressedSelect();

			IMenuScreen.PressedDown();

			IMenuScreen.PressedUp();

			return newState;
		}
	}
}
