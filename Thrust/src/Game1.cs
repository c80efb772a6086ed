/*
 * Runs the game as a switch between menu screens and a level being played. Each frame, HBUpdate
 * either updates the current menu and passes the MenuState it returns to ChangeMenu, or, when
 * there is no menu, updates the level. StartLevel builds the level and the crafts, registers them
 * with GameWork and clears the menu. UpdateLevel follows each craft through its checkpoints and
 * laps and calls Finish, which picks the next screen by game mode. ChangeMenu stops the old
 * screen's sounds, records the previous state and loads the new screen, while some states only
 * redirect to StartLevel or to another ChangeMenu call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Ixrero;
using Thrust.Source;
using Thrusts;

namespace Thrust
{
    /// <summary>
    /// The game: its fonts, colours and sound volumes, and the menu screens it moves between
    /// </summary>
    public class Game1 : IxreroGame
    {
        /// <summary>
        /// Values a menu's Update returns to request a change of screen; MenuState_None keeps the
        /// current screen, and ChangeMenu maps several of them to the same screen.
        /// </summary>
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
            MenuState_ProfileSelect,
            MenuState_TurnsNewPlayer,
            MenuState_MultiPlayerResults,
            MenuState_UpsellLevelsComplete,
            MenuState_Playing,
        }

        /// <summary>
        /// HBDraw draws the level only in PLAYING, and EndRound sets END_GAME.
        /// </summary>
        public enum GameState
        {
            MENU,
            PLAYING,
            END_GAME,
        }

        /// <summary>
        /// Set by the constructor to the game being constructed.
        /// </summary>
        public static Game1 Instance { get; private set; }

        public SpriteFont electrofied;
        public SpriteFont electrofied_big;

        public Color SelectedColour = Color.Yellow;
        public Color[] multiColor = { Color.Red, Color.Blue, Color.Green, Color.Yellow };

        private const string CONTROLS_HINT = "Textures\\hint_controls";

        // a player's way round the level
        private class Progress
        {
            /// <summary>
            /// Index into the level's CheckPoints of the one to reach next; it wraps to 0 at the
            /// end of each lap.
            /// </summary>
            public int NextCheckPoint;
            public int Laps;
            public bool Finished;
        }

        /// <summary>
        /// Null while a level is being played; HBUpdate and HBDraw both branch on this.
        /// </summary>
        private IMenuScreen m_menu;
        /// <summary>
        /// Kept so the leaderboard reuses one TimeTrialResults after each round; StartLevel clears
        /// it so that each level gets a new one.
        /// </summary>
        private TimeTrialResults m_results;
        private Level m_level;
        private List<Thrustman> m_players = new List<Thrustman>();
        private List<Progress> m_progress = new List<Progress>();
        private HudLapCounter m_lapCounter;
        private HudCheckPointCounter m_checkPointCounter;
        private TrialTimeShower m_trialTimeShower;
        private SpriteBatch m_spriteBatch;
        /// <summary>
        /// The state of the screen shown now, copied into PreviousMenuState at each change.
        /// </summary>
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
        /// <summary>
        /// Width of the current viewport in pixels.
        /// </summary>
        public int ScreenWidth { get { return GraphicsDevice.Viewport.Width; } }

        public float SoundVolume
        {
            get { return m_soundVolume; }
            set
            {
                m_soundVolume = value;
                // Needs AudioEngine, which LoadContent creates.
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
            // Also true between turns, while a turns game is in progress but no level is running.
            return State == GameState.PLAYING ||
                (GameWork.Instance.Options.GameMode == GameWork.OptionsData.GameModeType.GAMEMODE_TURNS && GameWork.Instance.TurnsMode.IsGameInProgress());
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            electrofied = Content.Load<SpriteFont>("Fonts\\electrofied");
            electrofied_big = Content.Load<SpriteFont>("Fonts\\electrofied_big");

            AudioEngine = new AudioEngine("Content\\Audio\\Thrust.xgs");
            // The sound systems are given the engine before any menu is created.
            GameWork.Instance.LoadSoundSystems(AudioEngine);

            InitializeLiveShareConnection();

            m_spriteBatch = new SpriteBatch(GraphicsDevice);
            State = GameState.MENU;

            m_menu = new StartMenu();
            // The first start menu is loaded here rather than through ChangeMenu, so
            // PreviousMenuState stays at its default while m_menuState already says Main.
            m_menu.LoadContent();
        }

        protected override void HBUpdate(GameTime gameTime)
        {
            // Input and audio are updated every frame, in menus and in play alike.
            IMenuScreen.UpdateInput(gameTime);
            AudioEngine.Update();

            // No menu means a level is running, so the level takes the whole update.
            if (m_menu == null)
            {
                UpdateLevel(gameTime);
                return;
            }

            MenuState next = m_menu.Update(gameTime);
            // MenuState_None leaves the current screen in place.
            if (next != MenuState.MenuState_None)
            {
                ChangeMenu(next);
            }
        }

        protected override void HBDraw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // Opening the pause menu leaves State at PLAYING, so the level stays drawn underneath
            // the menu.
            if (State == GameState.PLAYING)
            {
                DrawLevel(gameTime);
            }

            if (m_menu != null)
            {
                m_menu.Draw();
            }
        }

        private void StartLevel(string fileName)
        {
            GameWork work = GameWork.Instance;

            // The old crafts and their progress are removed first so that m_players and m_progress
            // start empty and stay index-aligned.
            DestroyPlayers();
            m_level = new Level(fileName);
            m_level.LoadContent(Content);
            work.SetLevel(m_level);
            work.LoadLevelHighScores(fileName, false);

            // one craft in time trial and turns, the joined pads in hustle
            List<int> ids = new List<int>();
            // In hustle mode there is one craft per joined pad among pads 0 to 3.
            if (work.Options.GameMode == GameWork.OptionsData.GameModeType.GAMEMODE_HUSTLE)
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (work.m_playersJoined[i])
                        ids.Add(i);
                }
            }
            // This also covers hustle with no pads joined, which falls back to the active player's
            // pad.
            if (ids.Count == 0)
            {
                ids.Add((int)ActivePlayer);
            }

            // One bit per player id: pads 0 and 2 give 0b101, which is 5.
            int bitmap = 0;
            for (int i = 0; i < 4; ++i)
            {
                // All four slots are cleared so that pads not taking part in this round hold no
                // player.
                work.SetPlayer(null, i);
            }
            foreach (int id in ids)
            {
                // Team alternates with the id: ids 0 and 2 are team 0, ids 1 and 3 are team 1.
                Thrustman player = new Thrustman(id, (Player.Team)(id % 2), (PlayerIndex)id, false);
                // Crafts are spaced 40 units apart, centred on the start. With three crafts, the
                // factors are 0, 1 and 2 minus 1, which is -1, 0 and 1, giving y offsets of +40, 0
                // and -40; a single craft gets 0.
                player.SetPosition(m_level.StartPosition + new Vector3(0, (m_players.Count - (ids.Count - 1) * 0.5f) * -40.0f, 0));
                player.LoadContent(Content);
                work.SetPlayer(player, id);
                m_players.Add(player);
                // One Progress per craft, at the same index as in m_players.
                m_progress.Add(new Progress());
                bitmap |= 1 << id;
            }

            work.ResetRound(ids.Count, bitmap);
            work.SetParticles(new Particle(Content, GraphicsDevice));

            m_lapCounter = new HudLapCounter(m_level.NumLaps);
            // The counter shows the lap being flown, so it starts at 1.
            m_lapCounter.SetLapsDone(1);
            m_checkPointCounter = new HudCheckPointCounter(m_level.CheckPoints.Count);
            m_trialTimeShower = new TrialTimeShower();
            m_results = null;

            // Clearing the menu last makes the next HBUpdate run UpdateLevel; PreviousMenuState
            // keeps the screen the level was started from.
            State = GameState.PLAYING;
            if (m_menu != null)
                m_menu.StopSounds();
            PreviousMenuState = m_menuState;
            m_menuState = MenuState.MenuState_Playing;
            m_menu = null;

            HudOverlay.Instance.ShowHint(CONTROLS_HINT, 0, 0);
        }

        private void DestroyPlayers()
        {
            // Each craft is destroyed, and then both parallel lists are emptied together.
            foreach (Thrustman player in m_players)
            {
                player.Destroy();
            }
            m_players.Clear();
            m_progress.Clear();
        }

        private void UpdateLevel(GameTime gameTime)
        {
            GameWork work = GameWork.Instance;

            HudOverlay.Instance.Update(gameTime);
            // While the overlay pauses the game, nothing else in the level moves.
            if (HudOverlay.Instance.PauseGame)
            {
                return;
            }

            PlayerIndex who = ActivePlayer;
            // A Start press on any pad silences the crafts and opens the pause menu, which takes
            // over from the next frame.
            if (IMenuScreen.AnyPressedStart(ref who))
            {
                foreach (Thrustman player in m_players)
                {
                    player.StopSounds();
                }
                ChangeMenu(MenuState.MenuState_Pause);
                return;
            }

            // Shared game state, the level, particles and the timer update before the crafts.
            work.Update(gameTime);
            m_level.Update(gameTime);
            work.ParticleSystem.Update(gameTime);
            m_trialTimeShower.Update(gameTime);

            List<CheckPoint> checkPoints = m_level.CheckPoints;
            for (int i = 0; i < m_players.Count; ++i)
            {
                Progress progress = m_progress[i];
                // A finished craft is no longer updated or tested against checkpoints.
                if (progress.Finished)
                    continue;

                m_players[i].Update(gameTime);

                CheckPoint next = checkPoints[progress.NextCheckPoint];
                // Only the next checkpoint in order counts, so flying through a later one does
                // nothing.
                if (next.TestCheckPoint(m_players[i]) != next.ID)
                    continue;

                next.Trigger();
                progress.NextCheckPoint++;
                // The HUD counters follow the first craft only.
                if (i == 0)
                    m_checkPointCounter.SetCheckPointsDone(progress.NextCheckPoint);

                // Once the last checkpoint is reached the lap counts. Every checkpoint is
                // untriggered, and since the checkpoints belong to the level, this happens for all
                // crafts.
                if (progress.NextCheckPoint == checkPoints.Count)
                {
                    progress.NextCheckPoint = 0;
                    progress.Laps++;
                    foreach (CheckPoint checkPoint in checkPoints)
                    {
                        checkPoint.Untrigger();
                    }

                    // With NumLaps 3, the third completed lap finishes the craft; after laps 1 and
                    // 2 the counter shows 2 and 3.
                    if (progress.Laps == m_level.NumLaps)
                        Finish(i);
                    else if (i == 0)
                        m_lapCounter.SetLapsDone(progress.Laps + 1);
                }
            }
        }

        private void Finish(int index)
        {
            GameWork work = GameWork.Instance;
            Thrustman player = m_players[index];
            // Marked finished before it is destroyed, so UpdateLevel skips it from now on.
            m_progress[index].Finished = true;
            player.Destroy();

            switch (work.Options.GameMode)
            {
                case GameWork.OptionsData.GameModeType.GAMEMODE_HUSTLE:
                    work.Scoring.SucceedPlayer(player.PlayerId);
                    // A hustle round ends only once Scoring reports that every player has
                    // finished.
                    if (work.Scoring.AllPlayersFinished())
                        EndRound(MenuState.MenuState_MultiPlayerResults);
                    break;

                case GameWork.OptionsData.GameModeType.GAMEMODE_TURNS:
                    work.TurnsMode.RegisterTime(work.RoundTime);
                    // NextPlayer is called only when the current player has no turns left, and
                    // either way a new-player screen follows while the game goes on.
                    if (work.TurnsMode.PlayerHasTurnsLeft() || work.TurnsMode.NextPlayer())
                    {
                        EndRound(MenuState.MenuState_TurnsNewPlayer);
                    }
                    else
                    {
                        // With no turns left for anyone, the players are sorted before the results
                        // are shown.
                        work.TurnsMode.SortPlayers();
                        EndRound(MenuState.MenuState_MultiPlayerResults);
                    }
                    break;

                default:
                    // Time trial, and any mode not listed, ends on the leaderboard.
                    EndRound(MenuState.MenuState_Leaderboard);
                    break;
            }
        }

        private void EndRound(MenuState next)
        {
            // END_GAME stops the level being drawn, and the menu set by ChangeMenu stops it being
            // updated.
            State = GameState.END_GAME;
            ChangeMenu(next);
        }

        private void DrawLevel(GameTime gameTime)
        {
            m_level.Draw();
            foreach (Thrustman player in m_players)
            {
                player.Draw();
            }
            GameWork.Instance.ParticleSystem.Draw(gameTime);

            m_lapCounter.Draw(m_spriteBatch, electrofied);
            m_checkPointCounter.Draw(m_spriteBatch, electrofied);

            m_spriteBatch.Begin();
            m_trialTimeShower.Draw(m_spriteBatch);
            m_spriteBatch.End();

            HudOverlay.Instance.Draw(gameTime);
        }

        // the turns player's controls go to the pad, and come back when changed on the player select
        private void TurnsNewPlayerControls()
        {
            TurnsModeData.PlayerRecord player = GameWork.Instance.TurnsMode.CurrentPlayer;
            int id = (int)ActivePlayer;
            // Coming from the single-player select, the pad's control mode is copied into the
            // turns record; from any other screen, the record's controls and rumble are put back
            // onto the pad.
            if (m_menuState == MenuState.MenuState_SinglePlayerSelect)
            {
                player.Controls = GameWork.Instance.Options.GetControlMode(id);
            }
            else
            {
                GameWork.Instance.Options.SetControlMode(id, player.Controls);
                GameWork.Instance.Options.SetControlRumble(id, player.Rumble);
            }
        }

        private void ChangeMenu(MenuState next)
        {
            IMenuScreen menu = null;
            switch (next)
            {
                case MenuState.MenuState_Main:
                    // Going back to the main menu ends play and removes the crafts.
                    State = GameState.MENU;
                    DestroyPlayers();
                    menu = new StartMenu();
                    break;
                case MenuState.MenuState_LevelSelect:
                case MenuState.MenuState_TierLevelSelect:
                    menu = new TierLevelSelect();
                    break;
                // Pause and both player-select states share one screen.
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
                case MenuState.MenuState_ProfileSelect:
                    menu = new ProfileSelectMenu();
                    break;
                case MenuState.MenuState_Leaderboard:
                    // Reuses the results screen kept since StartLevel, creating it only the first
                    // time.
                    menu = m_results ?? (m_results = new TimeTrialResults());
                    break;
                case MenuState.MenuState_MultiPlayerResults:
                    menu = new MultiPlayerResults();
                    break;
                case MenuState.MenuState_UpsellLevelsComplete:
                    menu = new UpsellMenuLevelsComplete();
                    break;
                case MenuState.MenuState_TurnsNewPlayer:
                    // Runs before m_menuState changes, because it reads the screen being left.
                    TurnsNewPlayerControls();
                    menu = new TurnsModeNewPlayer();
                    break;
                case MenuState.MenuState_Playing:
                    // back to the level from the pause menu
                    m_menu.StopSounds();
                    // Returns without loading a screen; setting m_menu to null resumes UpdateLevel
                    // on the next frame.
                    PreviousMenuState = m_menuState;
                    m_menuState = next;
                    m_menu = null;
                    return;
                case MenuState.MenuState_RestartLevel:
                    // In turns mode each turn passes through the new-player screen first, starting
                    // a round if none is in progress; RestartLevel issued from that screen starts
                    // the level itself.
                    if (GameWork.Instance.Options.GameMode == GameWork.OptionsData.GameModeType.GAMEMODE_TURNS && m_menuState != MenuState.MenuState_TurnsNewPlayer)
                    {
                        // each turn begins with its player getting ready
                        if (!GameWork.Instance.TurnsMode.IsGameInProgress())
                            GameWork.Instance.TurnsMode.StartRound();
                        ChangeMenu(MenuState.MenuState_TurnsNewPlayer);
                    }
                    else
                    {
                        // m_currentLevel is the file name that StartLevel loads again.
                        StartLevel(GameWork.Instance.m_currentLevel);
                    }
                    return;
                case MenuState.MenuState_ContinueGame:
                    // Outside time trial, continuing replays the same level.
                    if (GameWork.Instance.Options.GameMode != GameWork.OptionsData.GameModeType.GAMEMODE_TIME_TRIAL)
                    {
                        // another round
                        ChangeMenu(MenuState.MenuState_RestartLevel);
                    }
                    else if (Tiers.Instance.GetNextLevelInTier(GameWork.Instance.m_currentLevel) != null)
                    {
                        // In time trial, the next level in the tier becomes current and starts.
                        GameWork.Instance.m_currentLevel = Tiers.Instance.GetNextLevelInTier(GameWork.Instance.m_currentLevel);
                        StartLevel(GameWork.Instance.m_currentLevel);
                    }
                    else
                    {
                        // After the last level of a tier, trial mode shows the upsell and the full
                        // game returns to level select.
                        ChangeMenu(Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode ? MenuState.MenuState_UpsellLevelsComplete : MenuState.MenuState_LevelSelect);
                    }
                    return;
                default:
                    // States with no case, such as MenuState_None, change nothing.
                    return;
            }

            // The old screen's sounds stop and the previous state is recorded before the new
            // screen replaces it and loads.
            if (m_menu != null)
                m_menu.StopSounds();
            PreviousMenuState = m_menuState;
            m_menuState = next;
            m_menu = menu;
            m_menu.LoadContent();
        }
    }
}
