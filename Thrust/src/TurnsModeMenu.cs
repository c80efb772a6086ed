/*
 * Sets up a turn-based multiplayer session as a list of rows: the round count, the number of
 * players, and one row per player showing that player's control mode. Constructing the screen
 * switches the game mode to turns and rebuilds the player list in GameWork.Instance.TurnsMode.
 * UpdateInternal edits that shared data as the cursor moves and hands over to level selection on
 * Start or Select, while DrawInternal renders the same rows from it. Rows 0 and 1 are the settings
 * rows, and row BUTTONS_ABOVE_PLAYERS plus n is player n.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System;
using Thrust.Source;

namespace Thrust {
	public class TurnsModeMenu : IMenuScreen{
		private const int BUTTONS_ABOVE_PLAYERS = 2;
		private const int BUTTONS_BELOW_PLAYERS = 0;

		protected Texture2D[] OverlayImageTexture;
		protected Texture2D[] ArrowImageTexture;
		protected int m_currentSelection = 0;
		/// <summary>
		/// Number of frames during which the selected row is drawn in the unselected colour after a
		/// value change. It is set to 5 on a change and counted down once per draw.
		/// </summary>
		protected int m_highlightTimer = 0;

		/// <summary>
		/// Kept within 2..8 by UpdateInternal. It starts at 2 for each new instance, so the
		/// constructor always rebuilds a two-player list.
		/// </summary>
		private int m_numPlayers = 2;
		private string m_nameInput = null;
		private bool m_inGame = false;

#region Initilization
		// ----------------------------------------------------------
		//						Initilization
		// ----------------------------------------------------------
		public TurnsModeMenu(){
			GameWork.Instance.Options.GameMode = GameWork.OptionsData.GameModeType.GAMEMODE_TURNS; 
			m_inGame = GameWork.Instance.TurnsMode.IsGameInProgress();
			CreatePlayers();
		}

		public override void LoadContent() {
			ArrowImageTexture = new Texture2D[4];
			ArrowImageTexture[0] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_left_red");
			ArrowImageTexture[1] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_right_red");
			ArrowImageTexture[2] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_left_yellow");
			ArrowImageTexture[3] = Game1.Instance.Content.Load<Texture2D>("textures\\Arrow_right_yellow");
			backgroundTexture = Game1.Instance.Content.Load<Texture2D>("textures\\Trails_hot");
			base.LoadContent();
		}
#endregion


#region Draw & Update
		// ----------------------------------------------------------
		//							Draw
		// ----------------------------------------------------------
		protected override void DrawInternal() {
			Viewport viewPort = Game1.Instance.GraphicsDevice.Viewport;
			float posY = viewPort.Height / 6f;
			float posX = Game1.Instance.GraphicsDevice.Viewport.Width / 7;
			float playerTitlePosX = posX + 30f;
			float playerControlsPosX = playerTitlePosX + 350;

			// Rows 0 and 1 advance posY inside their branch as well as at the end of the loop,
			// which leaves an extra line of space after each of them. Player rows advance only
			// once.
			for (int i = 0; i < GameWork.Instance.TurnsMode.Players.Count+BUTTONS_ABOVE_PLAYERS; i++) {
				Color colour = GameConstants.BUTTON_UNSELECTED;
				bool selected = (i == m_currentSelection);

				if (selected) {
					if (m_highlightTimer > 0) {
						m_highlightTimer--;
						colour = GameConstants.BUTTON_UNSELECTED;
					} else {
						colour = Game1.Instance.SelectedColour;
					}
				}

				if (i == 0) {
					spriteBatch.DrawString(Game1.Instance.electrofied, "Rounds: ", new Vector2(posX, posY), colour);
					float offX = Game1.Instance.electrofied.MeasureString("Rounds: ").X;
					// The count is centered on posX + offX + 40, midway between the arrows drawn
					// at +10 and +60.
					spriteBatch.DrawString(Game1.Instance.electrofied, GameWork.Instance.TurnsMode.NumTurns + "", new Vector2(posX + offX+40 - Game1.Instance.electrofied.MeasureString(GameWork.Instance.TurnsMode.NumTurns + "").X / 2, posY), colour);
					if (selected) {
						// Inside this branch selected is true, so the red arrow textures at
						// indices 0 and 1 are used.
						spriteBatch.Draw(ArrowImageTexture[selected?0:2], new Vector2(posX + offX + 10, posY+8), colour);
						spriteBatch.Draw(ArrowImageTexture[selected?1:3], new Vector2(posX + offX + 60, posY+8), colour);
					}
					posY += Game1.Instance.electrofied.LineSpacing;
				} else if (i == 1) {
					spriteBatch.DrawString(Game1.Instance.electrofied, "Num Players: ", new Vector2(posX, posY), colour);
					float offX = Game1.Instance.electrofied.MeasureString("Num Players: ").X;
					spriteBatch.DrawString(Game1.Instance.electrofied, m_numPlayers + "", new Vector2(posX + offX+40 - Game1.Instance.electrofied.MeasureString(m_numPlayers  + "").X / 2, posY), colour);
					if (selected) {
						spriteBatch.Draw(ArrowImageTexture[selected?0:2], new Vector2(posX + offX + 10, posY+8), colour);
						spriteBatch.Draw(ArrowImageTexture[selected?1:3], new Vector2(posX + offX + 60, posY+8), colour);
					}
					posY += Game1.Instance.electrofied.LineSpacing;
				} else if (i<GameWork.Instance.TurnsMode.Players.Count+BUTTONS_ABOVE_PLAYERS) {
					int playerIndex = i-BUTTONS_ABOVE_PLAYERS;
					TurnsModeData.PlayerRecord player = GameWork.Instance.TurnsMode.Players[playerIndex];
					spriteBatch.DrawString(Game1.Instance.electrofied, player.Name, new Vector2(playerTitlePosX, posY), colour);
					spriteBatch.DrawString(Game1.Instance.electrofied, GameWork.OptionsData.GetControlModeString(player.Controls) + "", new Vector2(playerControlsPosX, posY), colour);
					if (selected) {
						spriteBatch.Draw(ArrowImageTexture[selected?0:2], new Vector2(playerControlsPosX - 20f, posY+8), colour);
						// The right arrow is placed using the width of the word "Reversed", so it
						// sits at the same x for every player, whatever mode string is shown.
						spriteBatch.Draw(ArrowImageTexture[selected?1:3], new Vector2(playerControlsPosX + Game1.Instance.electrofied.MeasureString("Reversed").X + 10f, posY+8), colour);
					}
				}
				posY += Game1.Instance.electrofied.LineSpacing;
			}
		}

		/// <summary>
		/// Replaces every player record with m_numPlayers fresh ones using TRIGGERS_REVERSED
		/// controls, so per-player control changes are lost whenever the player count changes. It
		/// also marks the first four m_playersJoined slots as joined.
		/// </summary>
		private void CreatePlayers() {
			GameWork.Instance.TurnsMode.ClearPlayers();
            for(int i=0;i<4; i++)
                GameWork.Instance.m_playersJoined[i] = true;
			for(int i=0; i<m_numPlayers; i++) {
				GameWork.Instance.TurnsMode.AddPlayer(GameWork.Instance.GetPlayerNameTurns(i), GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED);
			}
		}

		/// <summary>
		/// Stores the text from the keyboard input dialog. UpdateInternal adds it as a player on
		/// its next call and ignores all other input for that frame.
		/// </summary>
		private void NameEntryCallback(IAsyncResult result) {
			if (result!=null && result.IsCompleted) {
				string text = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(result);
				if (text != null) {
					m_nameInput = text;
				}
			}
		}

		protected override Game1.MenuState UpdateInternal(GameTime gameTime) {
			Game1.MenuState newState = Game1.MenuState.MenuState_None;

			if(m_nameInput!=null) {
				GameWork.Instance.TurnsMode.AddPlayer(m_nameInput, GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED);
				m_nameInput = null;
				return Game1.MenuState.MenuState_None;
			}

			if (PressedBack()) {
				GameWork.Instance.SoundBank.PlayCue("MenuBack");
				return Game1.MenuState.MenuState_Main;
			}

			bool select = false;

			// Left or right acts on the selected row: the round count through MoreTurns or
			// LessTurns, the player count with clamping and a rebuilt list, or the selected
			// player's controls through ToggleControls or ToggleControlsBack.
			if (PressedRight() || PressedLeft()) {
				bool right = PressedRight();
				if (m_currentSelection == 0) {
					GameWork.Instance.SoundBank.PlayCue("MenuSelect");
					if(right) {
						GameWork.Instance.TurnsMode.MoreTurns();
					} else {
						GameWork.Instance.TurnsMode.LessTurns();
					}
					m_highlightTimer = 5;
				} else if (m_currentSelection == 1) {
					GameWork.Instance.SoundBank.PlayCue("MenuSelect");
					if(right) {
						m_numPlayers++;
						if(m_numPlayers>8)
							m_numPlayers = 8;
					} else {
						m_numPlayers--;
						if(m_numPlayers<2)
							m_numPlayers = 2;
					}
					CreatePlayers();
					m_highlightTimer = 5;
				} else if (m_currentSelection < GameWork.Instance.TurnsMode.Players.Count+BUTTONS_ABOVE_PLAYERS) {
					GameWork.Instance.SoundBank.PlayCue("MenuSelect");
					int playerNum = m_currentSelection-BUTTONS_ABOVE_PLAYERS;
					if(playerNum>=0) {
						if(right) {
							GameWork.Instance.TurnsMode.Players[playerNum].ToggleControls();
						} else {
							GameWork.Instance.TurnsMode.Players[playerNum].ToggleControlsBack();
						}
					}
				}
			}

			if (PressedSelect()) {
				select = true;
			}

			if(PressedX()) {
				int playerNum = m_currentSelection-BUTTONS_ABOVE_PLAYERS;
				// Rows 0 and 1 give a negative playerNum, so X acts only on player rows.
				if(playerNum>=0) {
						GameWork.Instance.TurnsMode.Players[playerNum].ToggleControls();
				}
			}
            
            if (PressedDown())
            {
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_highlightTimer = 0;
                m_currentSelection++;
            }

            if (PressedUp())
            {
                m_highlightTimer = 0;
                GameWork.Instance.SoundBank.PlayCue("MenuSelect");
                m_currentSelection--;
            }
			
			// Select and the active player's Start both begin a round. This check comes after the
			// cursor moves, so a cursor move and a start in the same frame still start the round.
			if(select || PressedStart(Game1.Instance.ActivePlayer)) {
				GameWork.Instance.TurnsMode.StartRound();
				return Game1.MenuState.MenuState_TierLevelSelect;
			}

			// Wraps the cursor over all rows: with two players there are 4 rows, so -1 becomes 3
			// and 4 becomes 0. The modulo also pulls the cursor back into range after the player
			// count drops.
			int options = GameWork.Instance.TurnsMode.Players.Count+BUTTONS_ABOVE_PLAYERS;
			if(m_currentSelection < 0) m_currentSelection += options;
			m_currentSelection %= options;
			return newState;
		}
#endregion
	}
}
