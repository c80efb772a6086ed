/*
 * Draws the centered lap text for a race HUD and triggers one-time overlay images as the lap count
 * given through SetLapsDone approaches the total. Each Draw compares the current count with the
 * value seen by the previous Draw, and shows the wrong-way overlay when it has dropped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Thrust;
using Thrusts;

namespace Thrust {
	public class HudLapCounter {
		private int m_laps;
		private int prevLap;
		private int m_totalLaps;

		private bool isLast=false;
		/// <summary>
		/// One flag per overlay, indexed by laps remaining (0 final, 1 two left, 2 three left), so
		/// each overlay shows at most once per instance.
		/// </summary>
		private bool[] msgDisplayed;


		//hud scaling
		private float scale = 1.0f;



		public HudLapCounter(int totalLaps) {
			m_laps = 0;
			m_totalLaps = totalLaps;
			msgDisplayed = new bool[3];
			msgDisplayed[0] = false;
			msgDisplayed[1] = false;
			msgDisplayed[2] = false;
			return;
		}
		public void Update(float timeElapsed) {
			return;
		}

		public void SetLapsDone(int laps) {
			m_laps = laps;
			return;
		}

		public void Draw(SpriteBatch spriteBatch, SpriteFont font) {

			string text = "";

			//hud messages based on lap updates.
			if(m_laps < prevLap) {
					HudOverlay.Instance.ShowOverlay("Textures\\hud_wrong_way", 0f, Game1.Instance.GraphicsDevice.Viewport.Height/ -4f);
			} 

			prevLap = m_laps;

			Color myColor = Color.Red;

			if (m_laps != m_totalLaps) {
				text = m_laps + "/" + m_totalLaps + " Laps";
			} else {
				text = "Final Lap!";
				myColor = Color.Green;
			}

			for(int i = 0; i < 3; i++) {
				// With 5 total laps, reaching 5 shows the final-lap overlay (i=0), 4 the two-left
				// one and 3 the three-left one. The total-i > 1 test means a 1-lap race shows none
				// of them and a 2-lap race only the final one.
				if(m_totalLaps - i > 1 && m_laps == m_totalLaps - i && !msgDisplayed[i]) {
					switch(i) {
						case 0:
							HudOverlay.Instance.ShowOverlay("Textures\\hud_final_lap", 0f, Game1.Instance.GraphicsDevice.Viewport.Height/ -4f);
							break;
						case 1:
							HudOverlay.Instance.ShowOverlay("Textures\\hud_2_laps_left", 0f, Game1.Instance.GraphicsDevice.Viewport.Height/ -4f);
							break;
						case 2:
							HudOverlay.Instance.ShowOverlay("Textures\\hud_3_laps_left", 0f, Game1.Instance.GraphicsDevice.Viewport.Height/ -4f);
							break;
					}
					msgDisplayed[i] = true;
				}
			}

			if(m_laps == m_totalLaps && !isLast) {
				isLast = true;
				// The text pops to 1.8x on reaching the final lap, then shrinks by 0.03 per Draw
				// and settles at 1.0 after about 27 calls.
				scale = 1.8f;
			}

			if(isLast && scale > 1.0f) scale -= 0.03f;
			if( scale < 1.0f) scale = 1.0f;


			Vector2 stringSize = Game1.Instance.electrofied.MeasureString(text);
			float hudWidth = Game1.Instance.ScreenWidth / 2  + stringSize.X/2;

			//line 1
			Vector2 position = new Vector2(hudWidth, 30);


			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

			// The origin is the text's right edge and position is the screen center plus half the
			// width measured with electrofied, so unscaled text is centered and any scaling grows
			// it leftward from that right edge.
			Vector2 origin = new Vector2(stringSize.X,0);

			spriteBatch.DrawString(font, text, position,
			myColor, 0, origin, scale,
			SpriteEffects.None, 1.0f);

			spriteBatch.End();

			return;
		}

	}
}
