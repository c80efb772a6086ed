/*
 * Base class for the game's menu screens: it polls the keyboard and four gamepads into shared
 * static state, answers "was this pressed this frame" queries from that state, and draws a
 * stretched background followed by trial-mode upsell and advert images. Call the static
 * UpdateInput once per frame before any Pressed query, because every query compares the latest
 * poll with the one before it. Call LoadContent before Draw, since it creates the sprite batch and
 * textures that drawing uses. Update waits out a short start delay before handing control to the
 * subclass's UpdateInternal, and Draw renders the background and DrawInternal in one batch, then
 * DrawInternalAfter in a second batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Thrust.Source;

namespace Thrust
{
	public abstract class IMenuScreen
	{
		/// <summary>
		/// Advert count; also the modulus that wraps the advert index back to zero.
		/// </summary>
		private const int NUM_ADVERTS = 5;
		/// <summary>
		/// Number of results-screen loads that share one advert before the rotation moves on.
		/// </summary>
		private const int NUM_TIMES_TO_DISPLAY_EACH_AD = 5;
		protected Texture2D backgroundTexture;
		protected SpriteBatch spriteBatch;
		/// <summary>
		/// Left-stick input quantised to four directions, or NONE when the stick is inside the dead
		/// zone.
		/// </summary>
		private enum Direction
		{
			NONE,
			UP,
			DOWN,
			LEFT,
			RIGHT
		}

		protected Texture2D m_pressXtoPurchase;

		/// <summary>
		/// Keyboard and pad states are static, so every screen reads the same per-frame snapshot
		/// that UpdateInput fills.
		/// </summary>
		static KeyboardState m_currentKBState;
		static KeyboardState m_oldKBState;

		/// <summary>
		/// m_stickDirection is the quantised stick direction this frame, and
		/// m_stickDirectionPressed holds a direction only on frames that count as a press. Both are
		/// indexed by controller 0-3.
		/// </summary>
		static Direction[] m_stickDirection;
		static Direction[] m_stickDirectionPressed;
		/// <summary>
		/// Seconds since the stick direction last registered as a press; this drives auto-repeat.
		/// </summary>
		static float[] m_stickTimer;
		static GamePadState[] m_currentPadStateAll;
		static GamePadState[] m_oldPadStateAll;

        /// <summary>
        /// Static, so the count persists across screen instances and drives advert rotation.
        /// </summary>
        static private int m_timesLoadedScoresScreen = 0;

        /// <summary>
        /// Indexes both m_upsellImages and m_upsellPositions; UPSELL_TOTAL is the array length.
        /// </summary>
        private enum UpsellImages
        {
            UPSELL_LBS,
            UPSELL_MAINSCREEN_LOCKED_ICON,
            UPSELL_MAINSCREEN_OVERLAY,
            UPSELL_MP_LEV_SELECT,
            UPSELL_SP_LEV_SELECT,
            UPSELL_MP_SELECT_1,
            UPSELL_MP_SELECT_2,
            UPSELL_TOTAL
        };
        private Texture2D[] m_upsellImages;
        private Vector2[] m_upsellPositions;

        private Texture2D[] m_advertImages;
        private Vector2     m_advertPosition;
        private int         m_advertToDisplay;
        protected bool      m_isPauseMenu;
        /// <summary>
        /// Seconds a new screen ignores menu input; UpdateInternal is first called once this drops
        /// below zero.
        /// </summary>
        private float       m_start_delay_timer = 0.1f;

		/// <summary>
		/// Each construction replaces the shared static arrays, so previously polled pad states,
		/// stick directions and timers are reset for every screen.
		/// </summary>
		public IMenuScreen()
		{
			// Initialise the static arrays for storing player controller information
			m_currentPadStateAll = new GamePadState[4];
			m_oldPadStateAll = new GamePadState[4];
			m_stickDirection = new Direction[4];
			m_stickDirectionPressed = new Direction[4];
			m_stickTimer = new float[4];
			for(int controller = 0; controller < 4; ++controller)
			{
				m_stickDirection[controller] = Direction.NONE;
				m_stickDirectionPressed[controller] = Direction.NONE;
				m_stickTimer[controller] = 0.0f;
			}

            // Setup Upsell Positions
            m_upsellPositions = new Vector2[(int)UpsellImages.UPSELL_TOTAL];
            m_upsellPositions[(int)UpsellImages.UPSELL_LBS                   ] = new Vector2(700, 280);
            // 64*6.25 is 400, so this icon sits at (400, 400).
            m_upsellPositions[(int)UpsellImages.UPSELL_MAINSCREEN_LOCKED_ICON] = new Vector2(400, 64*6.25f);
            m_upsellPositions[(int)UpsellImages.UPSELL_MAINSCREEN_OVERLAY    ] = new Vector2(336, 86);
            m_upsellPositions[(int)UpsellImages.UPSELL_MP_LEV_SELECT         ] = new Vector2(920, 100);
            m_upsellPositions[(int)UpsellImages.UPSELL_SP_LEV_SELECT         ] = new Vector2(920, 100);
            m_upsellPositions[(int)UpsellImages.UPSELL_MP_SELECT_1           ] = new Vector2(90,  454);
            m_upsellPositions[(int)UpsellImages.UPSELL_MP_SELECT_2           ] = new Vector2(760, 454);

            m_advertPosition = new Vector2(130, 470);

            // count how many times we have been loaded
            if (GetType() == typeof(TimeTrialResults))
            {
                // Only a TimeTrialResults construction advances the counter; other screens just
                // read it.
                m_timesLoadedScoresScreen ++;
            }
            // advert toi display 0-4
            m_advertToDisplay = ( m_timesLoadedScoresScreen / NUM_TIMES_TO_DISPLAY_EACH_AD ) % NUM_ADVERTS;
		}
		~IMenuScreen() {}

		/// <summary>
		/// Must run before Draw, because it creates spriteBatch and every texture that
		/// DrawInternalAfter and the upsell helpers use.
		/// </summary>
		public virtual void LoadContent()
		{
			// Figure out if the active menu is the pause menu or pre-race
            m_isPauseMenu = Game1.Instance.IsPauseMenu(this);

			// Each screen owns its own SpriteBatch on the game's graphics device.
			spriteBatch = new SpriteBatch(Game1.Instance.GraphicsDevice);
			m_upsellImages = new Texture2D[(int) UpsellImages.UPSELL_TOTAL];
			m_upsellImages[(int)UpsellImages.UPSELL_LBS                  ] = Game1.Instance.Content.Load<Texture2D>("Upsells\\Upsell_Leaderboards");
			m_upsellImages[(int)UpsellImages.UPSELL_MAINSCREEN_LOCKED_ICON] = Game1.Instance.Content.Load<Texture2D>("Upsells\\Upsell_MainScreenLockedIcon");
			m_upsellImages[(int)UpsellImages.UPSELL_MAINSCREEN_OVERLAY   ] = Game1.Instance.Content.Load<Texture2D>("Upsells\\Upsell_MainScreenOverlay");			
			m_upsellImages[(int)UpsellImages.UPSELL_MP_LEV_SELECT        ] = Game1.Instance.Content.Load<Texture2D>("Upsells\\Upsell_MPLevelSelect");			
            m_upsellImages[(int)UpsellImages.UPSELL_SP_LEV_SELECT        ] = Game1.Instance.Content.Load<Texture2D>("Upsells\\Upsell_SPLevelSelect");
			m_upsellImages[(int)UpsellImages.UPSELL_MP_SELECT_1          ] = Game1.Instance.Content.Load<Texture2D>("Upsells\\Upsell_MPSelect");
			// Both multiplayer-select slots load the same texture and differ only by position.
			m_upsellImages[(int)UpsellImages.UPSELL_MP_SELECT_2          ] = Game1.Instance.Content.Load<Texture2D>("Upsells\\Upsell_MPSelect");

            m_advertImages = new Texture2D[NUM_ADVERTS];
            for (int i = 0; i < NUM_ADVERTS; i ++)
            {
                // Builds asset names Advert_01 through Advert_05 from the loop index.
                m_advertImages[i] = Game1.Instance.Content.Load<Texture2D>("Advertising\\Advert_0" + (i+1));
            }

            m_pressXtoPurchase = Game1.Instance.Content.Load<Texture2D>("Textures\\press2buy");
		}
		
		public void UnloadContent( ContentManager Content ) {}

		/// <summary>
		/// Edge-triggered: true only on the first poll where the key is down after being up, so
		/// holding a key reports a single press.
		/// </summary>
		public static bool KeyPressed(Keys key)
		{
			return (m_currentKBState.IsKeyDown(key) && m_oldKBState.IsKeyUp(key));
		}

		// Read whether any Xbox360 controller (or keyboard) has been pressed
		public static bool AnyPressedUp(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedUp(player) || IMenuScreen.KeyPressed(Keys.Up))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}
		public static bool AnyPressedDown(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedDown(player) || IMenuScreen.KeyPressed(Keys.Down))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}
		public static bool AnyPressedSelect(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedSelect(player) || IMenuScreen.KeyPressed(Keys.Enter) || IMenuScreen.KeyPressed(Keys.A))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Escape here, plus Space inside PressedStart, means a keyboard start also resolves to
		/// PlayerIndex.One.
		/// </summary>
		public static bool AnyPressedStart(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedStart(player) || IMenuScreen.KeyPressed(Keys.Escape))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Uses exactly the same tests as AnyPressedSelect: A or Start on any pad, or Enter or A on
		/// the keyboard.
		/// </summary>
		public static bool AnyPressedPause(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedSelect(player) || IMenuScreen.KeyPressed(Keys.Enter) || IMenuScreen.KeyPressed(Keys.A))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}

		// Read whether the active player has pressed a direction on their Xbox360 controller
		public static bool PressedUp()					{ return (PressedUp(Game1.Instance.ActivePlayer)    || IMenuScreen.KeyPressed(Keys.Up)   ); }
		public static bool PressedDown()  				{ return (PressedDown(Game1.Instance.ActivePlayer)  || IMenuScreen.KeyPressed(Keys.Down) ); }
		public static bool PressedLeft()  				{ return (PressedLeft(Game1.Instance.ActivePlayer)  || IMenuScreen.KeyPressed(Keys.Left) ); }
		public static bool PressedRight() 				{ return (PressedRight(Game1.Instance.ActivePlayer) || IMenuScreen.KeyPressed(Keys.Right)); }
		public static bool AnyPressedLeft(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedLeft(player) || IMenuScreen.KeyPressed(Keys.Left))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}
		public static bool AnyPressedRight(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedRight(player) || IMenuScreen.KeyPressed(Keys.Right))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}

		// Read whether the active player has pressed action buttons on their Xbox360 controller
		public static bool PressedSelect()				{ return (PressedSelect(Game1.Instance.ActivePlayer) || IMenuScreen.KeyPressed(Keys.Enter) || IMenuScreen.KeyPressed(Keys.A)); }
		public static bool PressedBack()  				{ return (PressedBack(Game1.Instance.ActivePlayer)   || IMenuScreen.KeyPressed(Keys.Back)  || IMenuScreen.KeyPressed(Keys.B)); }
		public static bool AnyPressedBack(ref PlayerIndex whoPressed)
		{
			for(PlayerIndex player=PlayerIndex.One; (int)player<=(int)PlayerIndex.Four; ++player)
			{
				if(PressedBack(player) || IMenuScreen.KeyPressed(Keys.Back) || IMenuScreen.KeyPressed(Keys.B))
				{
					whoPressed = player;
					return true;
				}
			}
			return false;
		}
		public static bool PressedX()					{ return (PressedX(Game1.Instance.ActivePlayer)      || IMenuScreen.KeyPressed(Keys.X)); }
		public static bool PressedY()					{ return (PressedY(Game1.Instance.ActivePlayer)      || IMenuScreen.KeyPressed(Keys.Y)); }

		// Read specific input actions from a specific Xbox360 controller (or keyboard)
		protected static bool PressedUp(PlayerIndex player)
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].DPad.Up == ButtonState.Pressed && m_oldPadStateAll[controller].DPad.Up != ButtonState.Pressed)
				return true;
			return m_stickDirectionPressed[controller] == Direction.UP;
		}
		protected static bool PressedDown(PlayerIndex player)
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].DPad.Down == ButtonState.Pressed && m_oldPadStateAll[controller].DPad.Down != ButtonState.Pressed)
				return true;
			return m_stickDirectionPressed[controller] == Direction.DOWN;
		}
		protected static bool PressedLeft(PlayerIndex player) 
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].DPad.Left == ButtonState.Pressed && m_oldPadStateAll[controller].DPad.Left != ButtonState.Pressed)
				return true;
			return m_stickDirectionPressed[controller] == Direction.LEFT;
		}
		protected static bool PressedRight(PlayerIndex player)
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].DPad.Right == ButtonState.Pressed && m_oldPadStateAll[controller].DPad.Right != ButtonState.Pressed)
				return true;
			return m_stickDirectionPressed[controller] == Direction.RIGHT;
		}

		/// <summary>
		/// Falls back to the Space key whichever player is asked about.
		/// </summary>
		protected static bool PressedStart(PlayerIndex player)
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].Buttons.Start == ButtonState.Pressed && m_oldPadStateAll[controller].Buttons.Start != ButtonState.Pressed)
				return true;
			return KeyPressed(Keys.Space);
		}
		/// <summary>
		/// A and Start both count as select; each must be newly pressed this frame.
		/// </summary>
		protected static bool PressedSelect(PlayerIndex player)
		{
			int controller = (int)player;
			if( (m_currentPadStateAll[controller].Buttons.A == ButtonState.Pressed && m_oldPadStateAll[controller].Buttons.A != ButtonState.Pressed) ||
				(m_currentPadStateAll[controller].Buttons.Start == ButtonState.Pressed && m_oldPadStateAll[controller].Buttons.Start != ButtonState.Pressed) )
				return true;
			return false;
		}
		protected static bool PressedBack(PlayerIndex player)
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].Buttons.B == ButtonState.Pressed)
				return (m_oldPadStateAll[controller].Buttons.B != ButtonState.Pressed);
			return false;
		}
		protected static bool PressedX(PlayerIndex player)
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].Buttons.X == ButtonState.Pressed)
				return (m_oldPadStateAll[controller].Buttons.X != ButtonState.Pressed);
			return false;
		}
		protected static bool PressedY(PlayerIndex player)
		{
			int controller = (int)player;
			if(m_currentPadStateAll[controller].Buttons.Y == ButtonState.Pressed)
				return (m_oldPadStateAll[controller].Buttons.Y != ButtonState.Pressed);
			return false;
		}
		
		/// <summary>
		/// Returns the analog trigger value in the range 0 to 1, forced to full 1.0 while Right
		/// Shift is held.
		/// </summary>
		public static float GetRightTrigger(PlayerIndex player)
		{
			float result = m_currentPadStateAll[(int)player].Triggers.Right;
			if( m_currentKBState.IsKeyDown(Keys.RightShift) )
				result = 1.0f;
			return result;
		}
		public static float GetLeftTrigger(PlayerIndex player)
		{
			float result = m_currentPadStateAll[(int)player].Triggers.Left;
			if( m_currentKBState.IsKeyDown(Keys.LeftShift) )
				result = 1.0f;
			return result;
		}
		// Primary Screen Behaviour Methods!
		public virtual void Draw()
		{
			// The background is stretched to the whole viewport and drawn first, so DrawInternal
			// renders on top of it in the same batch.
			spriteBatch.Begin();
			Rectangle screenRect = new Rectangle(0, 0, Game1.Instance.GraphicsDevice.Viewport.Width, Game1.Instance.GraphicsDevice.Viewport.Height);
			if(backgroundTexture != null)
			{
				spriteBatch.Draw(backgroundTexture, screenRect, Color.White);
			}
			DrawInternal();
			spriteBatch.End();
			// Called after End because DrawInternalAfter opens its own batch.
			DrawInternalAfter();
		}
		/// <summary>
		/// Must run once per frame before any Pressed query; it shifts the current states into the
		/// old slots and then polls fresh ones.
		/// </summary>
		public static void UpdateInput(GameTime gameTime)
		{
			// remember the old state of the keyboard and controllers
			m_oldKBState = m_currentKBState;
			m_currentKBState = Keyboard.GetState();
			// Dead-zone radius: the stick counts only when X²+Y² > 0.25. For example, (0.4, 0.4)
			// gives 0.32, which passes.
			float threshold = 0.5f;
			
			for(int controller = 0; controller < 4; ++controller)
			{
				m_oldPadStateAll[controller] = m_currentPadStateAll[controller];
				// Captured before polling so a change of direction can be detected below.
				Direction oldDirection = m_stickDirection[controller];
				m_currentPadStateAll[controller] = GamePad.GetState((PlayerIndex)controller);

				float absZ = System.Math.Abs(m_currentPadStateAll[controller].ThumbSticks.Left.Y);
				float absX = System.Math.Abs(m_currentPadStateAll[controller].ThumbSticks.Left.X);
				if( ((absZ*absZ)+(absX*absX)) > (threshold*threshold) )
				{
					// This player is pushing the stick direction a significant amount - quantise the direction
					if(absZ > absX)
					{
						if(m_currentPadStateAll[controller].ThumbSticks.Left.Y > 0.0f)
							m_stickDirection[controller] = Direction.UP;
						else
							m_stickDirection[controller] = Direction.DOWN;
					}
					else
					{
						if(m_currentPadStateAll[controller].ThumbSticks.Left.X > 0.0f)
							m_stickDirection[controller] = Direction.RIGHT;
						else
							m_stickDirection[controller] = Direction.LEFT;
					}
				}
				else
				{
					// This player is not pushing the stick in any direction
					m_stickDirection[controller] = Direction.NONE;
				}

				// The timer accumulates every frame and is reset only when a press registers.
				m_stickTimer[controller] += (float)gameTime.ElapsedGameTime.TotalSeconds;
				// Should this captured direction be the direction that is registered this update?
				if( m_stickDirection[controller] != Direction.NONE &&
					(oldDirection != m_stickDirection[controller] || m_stickTimer[controller] > 0.3f) )
				{
					m_stickDirectionPressed[controller] = m_stickDirection[controller];
					m_stickTimer[controller] = 0.0f;
				}
				else
				{
					// Return NONE for the direction this update
					m_stickDirectionPressed[controller] = Direction.NONE;
				}
			}
		}

		/// <summary>
		/// Sets zero vibration on all four pads; Update calls this every frame.
		/// </summary>
		protected virtual void KillVibes()
		{
			for (int player = 0; player < 4; player++)
			{
				GamePad.SetVibration((PlayerIndex)player, 0, 0);
			}
		}

		public virtual void StopSounds()
		{
			
		}

		/// <summary>
		/// Returns MenuState_None unless the subclass asks for a change. During the start delay
		/// (0.1 s) UpdateInternal is skipped, which swallows input carried over from the previous
		/// screen.
		/// </summary>
		public virtual Game1.MenuState Update(GameTime gameTime)
		{
			Game1.MenuState nextActiveMenu = Game1.MenuState.MenuState_None;

			KillVibes();
			
			if (m_start_delay_timer < 0)
			{
				nextActiveMenu = UpdateInternal(gameTime);
			}
			else
			{
				m_start_delay_timer -= (float) gameTime.ElapsedGameTime.TotalSeconds;
			}

			// The purchase check runs even while the start delay is still counting down.
			if ( PressedX() && CheckForPurchase() )
			{
				GameWork.Instance.PurchaseGame(Game1.Instance.ActivePlayer);			
			}

			// Pass back any changes in menu state
			return nextActiveMenu;
		}

		/// <summary>
		/// Uses exact type comparison, so only these three screen classes themselves match and
		/// subclasses of them do not.
		/// </summary>
		bool CheckForPurchase()
		{
			if ( GetType() == typeof(StartMenu)      ||
			     GetType() == typeof(TierLevelSelect)    ||
		         GetType() == typeof(UpsellMenu)
			   )
			{
				return true;
			}
			return false;
		}

		// Overridable method for derived classes to draw any internal information
		protected abstract void DrawInternal();

		// Overridable method for derived classes to update their specific behaviour (can return next menu state if required)
		protected abstract Game1.MenuState UpdateInternal(GameTime gameTime);

		// Additional drawing
		protected virtual void DrawInternalAfter()
		{
			// Don't draw any advertising for retail games
            if (!Guide.IsTrialMode)
            {
                return;
            }


            spriteBatch.Begin();

            DrawUpsells();
            DrawAdverts();
			
			// Draw the X to Purchase
			if ( CheckForPurchase() && GetType() != typeof(UpsellMenu) )
			{
				// Places the prompt's centre 680 px left of the right edge and 56 px above the
				// bottom. With a 1280-wide viewport and a 200-px texture, x = 1280 − 680 − 100 =
				// 500.
				spriteBatch.Draw(m_pressXtoPurchase, 
			                     new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width - 640 - 40 - (m_pressXtoPurchase.Width*0.5f), Game1.Instance.GraphicsDevice.Viewport.Height - 56 ), 
			                     Color.White);
			}
            spriteBatch.End();
		}

        /// <summary>
        /// Only the results screen shows the advert chosen in the constructor.
        /// </summary>
        private void DrawAdverts()
        {
            if (GetType() == typeof(TimeTrialResults))
            {
                spriteBatch.Draw(m_advertImages[m_advertToDisplay], m_advertPosition, Color.White);
            }
        }

        /// <summary>
        /// Picks upsells by exact screen type. On TierLevelSelect the image depends on the game
        /// mode, and any mode other than hustle or time trial draws none.
        /// </summary>
        private void DrawUpsells()
        {
         	if ( GetType() == typeof(StartMenu) )
			{
				// Main Menu Overlay ("Locked Icon" as well as "Press X")
				DrawUpsell(UpsellImages.UPSELL_MAINSCREEN_OVERLAY);
			}
			else
			if ( GetType() == typeof(TierLevelSelect) )
			{
                if (GameWork.Instance.Options.GameMode == GameWork.OptionsData.GameModeType.GAMEMODE_HUSTLE)
                {
				    DrawUpsell(UpsellImages.UPSELL_MP_LEV_SELECT);
                }

                if (GameWork.Instance.Options.GameMode == GameWork.OptionsData.GameModeType.GAMEMODE_TIME_TRIAL)
                {
                    DrawUpsell(UpsellImages.UPSELL_SP_LEV_SELECT);
                }
			}
			else
			if ( GetType() == typeof(MultiPlayerSelect) )
			{
				DrawUpsell(UpsellImages.UPSELL_MP_SELECT_1);
				DrawUpsell(UpsellImages.UPSELL_MP_SELECT_2);
			}
			else
			if ( GetType() == typeof(TimeTrialResults) )
			{
				DrawUpsell(UpsellImages.UPSELL_LBS);
			}
        }

        /// <summary>
        /// Skips any slot whose texture was never loaded.
        /// </summary>
        private void DrawUpsell(UpsellImages image)
        {
         	if ( m_upsellImages[(int) image] != null )
			{
				spriteBatch.Draw(m_upsellImages[(int) image], m_upsellPositions[(int) image], Color.White);
			}
        }
    }
}
