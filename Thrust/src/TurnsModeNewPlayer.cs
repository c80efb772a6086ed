/*
 * Shows a "Get Ready!" screen naming the current turns-mode player, with two options: start the
 * turn or change controls. UpdateInternal moves a wrapping two-item cursor and, on Select, returns
 * the menu state for the chosen option.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Thrust.Source;

namespace Thrust {
	public class TurnsModeNewPlayer : IMenuScreen {
		protected int m_currentSelection = 0;
		private float m_timer = 0;
		private bool m_isFinished = false;

		public TurnsModeNewPlayer(){

		}

		public override void LoadContent() {
			backgroundTexture = Game1.Instance.Content.Load<Texture2D>("textures\\mask");
			base.LoadContent();
		}

		public bool IsFinished { get { return m_isFinished; } }

		protected override Game1.MenuState UpdateInternal(GameTime pTime) {
			Game1.MenuState newState = Game1.MenuState.MenuState_None;

			// Select is read before Up and Down, so the choice uses the cursor position from
			// before this frame's move. Option 0 ("GO!") restarts the level and option 1 goes to
			// single-player select.
			if (IMenuScreen.PressedSelect()) {
                if (m_currentSelection != 0)
                    newState = Game1.MenuState.MenuState_SinglePlayerSelect;
                else
                    newState = Game1.MenuState.MenuState_RestartLevel;
			}

			if (IMenuScreen.PressedDown()) {
				GameWork.Instance.SoundBank.PlayCue("MenuSelect");
				m_currentSelection ++;
			}

			if (IMenuScreen.PressedUp()) {
				GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection--;
			}

			// Adding 2 before the modulo turns -1 into 1, because C# % keeps the sign of a
			// negative operand.
			if (m_currentSelection < 0) m_currentSelection += 2;
			m_currentSelection %= 2;

			return newState;
		}

		protected override void DrawInternal() {
			Viewport viewPort = Game1.Instance.GraphicsDevice.Viewport;
			float posY = viewPort.Height * 0.75f;

            TurnsModeData.PlayerRecord player = GameWork.Instance.TurnsMode.CurrentPlayer;

			string text = player.Name + " Get Ready!";

            // The title is centered horizontally at y = 100 by subtracting half its measured width
            // from the screen center.
            spriteBatch.DrawString(Game1.Instance.electrofied_big, text, new Vector2((Game1.Instance.GraphicsDevice.Viewport.Width * 0.5f) - (Game1.Instance.electrofied_big.MeasureString(text).X*0.5f), 100), GameConstants.BUTTON_TITLE);
			for (int i = 0; i < 2; i++) {
				bool selected = (i == m_currentSelection);
				Color colour = selected ? Game1.Instance.SelectedColour : GameConstants.BUTTON_UNSELECTED;
                string insert = null;
                if (i == 1)
                    insert = "Change Controls";

                else if (i == 0)
                    insert = "GO!";
                
				// Each option's left edge is at the screen center, and the options stack downward
				// from three quarters of the viewport height.
				spriteBatch.DrawString(Game1.Instance.electrofied, insert, new Vector2((Game1.Instance.GraphicsDevice.Viewport.Width * 0.5f), posY), colour);

				posY += Game1.Instance.electrofied.LineSpacing;
			}
		}
	}
}
