using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Ixrero;
using Thrust.Source;

namespace Thrust
{
    /// <summary>
    /// The game: its fonts, colours and sound volumes, and the menu screens it moves between
    /// </summary>
    public class Game1 : IxreroGame
    {
        public enum MenuState
        {
            MenuState_None,
            MenuState_Main,
            MenuState_LevelSelect,
            MenuState_TierLevelSelect,
            MenuState_Pause,
            MenuState_SinglePlayerSelect,
            MenuState_Leaderboard,
            MenuState_RestartLevel,
            MenuState_ContinueGame,

            // the screens that the menus don't name
            MenuState_MultiPlayerSelect,
            MenuState_TurnsMode,
            MenuState_HowToPlay,
            MenuState_Credits,
            MenuState_Upsell,
            MenuState_Playing,
        }

        public enum GameState
        {
            MENU,
            PLAYING,
            END_GAME,
        }

        public static Game1 Instance { get; private set; }

        public SpriteFont electrofied;
        public SpriteFont electrofied_big;

        public Color SelectedColour = Color.Yellow;
        public Color[] multiColor = { Color.Red, Color.Blue, Color.Green, Color.Yellow };

        private IMenuScreen m_menu;
        private MenuState m_menuState = MenuState.MenuState_Main;
        private float m_soundVolume = 1.0f;
        private float m_musicVolume = 1.0f;

        public Game1()
        {
            Instance = this;
            Content.RootDirectory = "Content";
            ActivePlayer = PlayerIndex.One;
            State = GameState.MENU;
        }

        public PlayerIndex ActivePlayer { get; set; }
        public MenuState PreviousMenuState { get; private set; }
        public GameState State { get; set; }
        public int ScreenWidth { get { return GraphicsDevice.Viewport.Width; } }

        public float SoundVolume
        {
            get { return m_soundVolume; }
            set
            {
                m_soundVolume = value;
                AudioEngine.GetCategory("Default").SetVolume(value);
            }
        }

        public float MusicVolume
        {
            get { return m_musicVolume; }
            set
            {
                m_musicVolume = value;
                AudioEngine.GetCategory("Music").SetVolume(value);
            }
        }

        /// <summary>
        /// True while a level or a round is in progress under the menu
        /// </summary>
        public bool IsPauseMenu(IMenuScreen menu)
        {
            return State == GameState.PLAYING ||
                (GameWork.Instance.Options.GameMode == GameWork.OptionsData.GameModeType.GAMEMODE_TURNS && GameWork.Instance.TurnsMode.IsGameInProgress());
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            electrofied = Content.Load<SpriteFont>("Fonts\\electrofied");
            electrofied_big = Content.Load<SpriteFont>("Fonts\\electrofied_big");

            AudioEngine = new AudioEngine("Content\\Audio\\Thrust.xgs");
            GameWork.Instance.LoadSoundSystems(AudioEngine);

            InitializeLiveShareConnection();

            m_menu = new StartMenu();
            m_menu.LoadContent();
        }

        protected override void HBUpdate(GameTime gameTime)
        {
            IMenuScreen.UpdateInput(gameTime);
            AudioEngine.Update();

            MenuState next = m_menu.Update(gameTime);
            if (next != MenuState.MenuState_None)
            {
                ChangeMenu(next);
            }
        }

        protected override void HBDraw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            m_menu.Draw();
        }

        private void ChangeMenu(MenuState next)
        {
            IMenuScreen menu = null;
            switch (next)
            {
                case MenuState.MenuState_Main:
                    State = GameState.MENU;
                    menu = new StartMenu();
                    break;
                case MenuState.MenuState_LevelSelect:
                case MenuState.MenuState_TierLevelSelect:
                    menu = new TierLevelSelect();
                    break;
                case MenuState.MenuState_Pause:
                case MenuState.MenuState_SinglePlayerSelect:
                case MenuState.MenuState_MultiPlayerSelect:
                    menu = new MultiPlayerSelect();
                    break;
                case MenuState.MenuState_TurnsMode:
                    menu = new TurnsModeMenu();
                    break;
                case MenuState.MenuState_HowToPlay:
                    menu = new HowToPlayMenu();
                    break;
                case MenuState.MenuState_Credits:
                    menu = new CreditsScreen();
                    break;
                case MenuState.MenuState_Upsell:
                    menu = new UpsellMenu();
                    break;
                default:
                    return;
            }

            m_menu.StopSounds();
            PreviousMenuState = m_menuState;
            m_menuState = next;
            m_menu = menu;
            m_menu.LoadContent();
        }
    }
}
