/*
 * Holds the game's shared state in one object reached through Instance: the four player slots,
 * current level and particle system, audio banks, options, round clock, per-player and per-team
 * scores, the saved profile list and the Hustle ranking data. Game code calls ResetRound at the
 * start of a round and Update each frame to advance the clock. Finishes are reported to the
 * ScoringData object, which reads the clock back through Instance to stamp end times. High scores
 * go through a ScoreManager keyed by the current level. Profiles and per-player settings are read
 * from storage containers and pushed into the live options by ApplyPlayerData.
 */
namespace Thrust.Source
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.GamerServices;
	using Ixrero;
	using Ixrero.GamerServices;
	using Ixrero.Threading;
	using Ixrero.IO;
	using System.Xml;
	using System.Xml.Serialization;

	public sealed class GameWork
	{
		private const string SERVER_SCORE_LIST_PATH		   = @"S:\Thrust\HighScore.xml";
		private const string SERVER_SCORE_LIST_PATH_LOCAL  = @"HighScore.xml";

		public const int NUM_CHARS_IN_NAME = 15;
		public const string INVALID_PLAYER_NAME = "????";
		
		public WorkerThread WorkThread = new WorkerThread( 4 );

		// name of levels, and Medal string found when player last closed level
		public string m_closestMedalString = "";

		private ScoreManager m_scoreManager = new ScoreManager();
		private const string profilesFilePath = "Profiles.xml";
		private const string profilesContainer = "Profiles";

		/// <summary>
		/// Created once by the static field initializer; the constructor is private, so every
		/// caller shares this object through Instance.
		/// </summary>
		private static readonly GameWork instance = new GameWork();
		
		// Player Specific Information
		private Thrustman[] m_players;
		public bool[] m_playersJoined = new bool[4];
		
		// Current Level
		private Level m_level;

		// Objects that need to be re-initalised on level reset:
		private Particle m_particleSystem;

		// Sound Systems
		private SoundBank m_soundBank;
		private WaveBank m_waveBank;
		private WaveBank m_streamingWaveBank;

		// Settings
		private OptionsData m_options = new OptionsData();
		
		/// <summary>
		/// Turns Mode Results.
		/// </summary>
		public TurnsModeData m_turnsModeControl = new TurnsModeData();
		
		// Persistent player data unique to save profile
		private PersistentPlayerData m_persistentPlayerData = new PersistentPlayerData();
		
		// Simple player info
		private PlayerInfo[] m_playerInfo;
		
		// Team Info
		private TeamInfo[] m_teamInfo;
		
		// Round data
		private bool m_loadedLocal = false;
		private float m_roundTime;
		public string m_currentLevel;
		private int m_numActivePlayers = 0;
		private int m_activePlayerBitmap = 0;

		// save points data
		public bool SaveRequired = false;
		public int lastLevel = 0;
		public int lastTier = 0;
		public bool m_levelRestarted = false;
		public bool m_levelRestartedViaPause = false;

		// deathmatch data
		public bool m_deathMatch;
		// Persistent Data for Profile saving
		private ProfileList m_profiles;
		private ScoringData m_scoringHustle;

		public bool easterTime = false;
		public bool useEdgeBuffer = false;

		/// <summary>
		/// Hustle best thus far data.
		/// </summary>
		private float m_currentBest;

		/// <summary>
		/// PlayerInfo and TeamInfo are structs, so the new arrays already hold values and score can
		/// be written through the index without creating each element. ScoringData is built only
		/// here, so Scoring is not null once construction ends.
		/// </summary>
		private GameWork()
		{
			m_players = new Thrustman[4];
			m_playerInfo = new PlayerInfo[4];

			// Clear Out Player Data
			for( int player = 0; player < 4; ++player )
			{
				m_players[player] = null;
				m_playerInfo[player].score = 0;
			}

			// Team Data
			m_teamInfo = new TeamInfo[2];
			
			for( int team = 0; team < 2; ++team )
			{
				m_teamInfo[team].score = 0;
			}

			m_scoringHustle = new ScoringData();
		}
		
		public string GetPlayerName( int playerId )
		{
			// Maps ids 0 to 3 onto controllers One to Four and returns the signed-in gamertag, or
			// a colour name when that controller has no signed-in gamer; any other id gives a
			// fixed fallback string.
			switch( playerId )
			{
				case 0: return ( Gamer.SignedInGamers[ PlayerIndex.One ] == null ? "Red Player" : Gamer.SignedInGamers[ PlayerIndex.One ].Gamertag );
				case 1: return ( Gamer.SignedInGamers[ PlayerIndex.Two ] == null ? "Blue Player" : Gamer.SignedInGamers[ PlayerIndex.Two ].Gamertag );
				case 2: return ( Gamer.SignedInGamers[ PlayerIndex.Three ] == null ? "Green Player" : Gamer.SignedInGamers[ PlayerIndex.Three ].Gamertag );
				case 3: return ( Gamer.SignedInGamers[ PlayerIndex.Four ] == null ? "Yellow Player" : Gamer.SignedInGamers[ PlayerIndex.Four ].Gamertag );
				default: return "Wtf is going on";
			}
		}
		
		public string GetPlayerNameTurns( int playerId )
		{
			// Turns mode numbers players by id 0 to 7, independent of the four controller slots
			// and of who is signed in.
			switch( playerId )
			{
				case 0: return "Player One";
				case 1: return "Player Two";
				case 2: return "Player Three";
				case 3: return "Player Four";
				case 4: return "Player Five";
				case 5: return "Player Six";
				case 6: return "Player Seven";
				case 7: return "Player Eight";
				default: return "Wtf is going on";
			}
		}

		public IEnumerable<ThrustsHighscore> LevelHighScores { get {
			// Scores are looked up under m_level.ToString(), so SetLevel must have been called
			// first. The second argument is true whenever shared scores are switched off in
			// options or the game runs in trial mode.
			return m_scoreManager.GetScores(m_level.ToString(), !m_options.ShowSharedScores || Guide.IsTrialMode);
		} }

		public int LevelHighscoresCount {get {
			return m_scoreManager.GetScoresCount(m_level.ToString(), !m_options.ShowSharedScores || Guide.IsTrialMode); } }

		public ScoreManager ScoreManager { get { return m_scoreManager; } }

		public void LoadLevelHighScores(string map, bool forceNow)
		{
			// The level file is set before either path, so the manager works on this map. With
			// forceNow the load runs at once on this thread; otherwise the manager is handed to a
			// ScoreContainerInterface built with false, where SaveScores passes true.
			m_scoreManager.levelFile = map;
			if (forceNow) 
			{ 
				m_scoreManager.Load(); 
			}
			else
			{
				new ScoreContainerInterface(false, m_scoreManager);
			}
		}

		public bool SubmitScore(string name, string level, float time)
		{
			// Returns true whatever the manager does with the score.
			m_scoreManager.SubmitScore(name, level, time);
			return true;
		}

		public void SaveScores(bool forceNow)
		{
			// Same split as LoadLevelHighScores: save at once, or hand the manager to a
			// ScoreContainerInterface built with true.
			if (forceNow) 
			{ 
				m_scoreManager.Save(); 
			}
			else
			{
				new ScoreContainerInterface(true, m_scoreManager);
			}
		}
						
		/// <summary>
		/// Gets the amount of time which has elapsed since the round started
		/// </summary>
		public float RoundTime
		{
			get{ return m_roundTime; }
		}
		
		/// <summary>
		/// Adjust the current Round time up 
		/// or down by a certain amount of seconds
		/// </summary>
		public void AdjustRoundTime( float adjust )
		{
			// A negative value winds the clock back.
			m_roundTime += adjust;
		}
		
		/// <summary>
		/// Number of People Playing
		/// </summary>
		public int NumActivePlayers
		{
			get{ return m_numActivePlayers; }
		}
		
		/// <summary>
		/// The player bit map defining which players are actually playing
		/// </summary>
		public int ActivePlayerBitmap
		{
			get { return m_activePlayerBitmap; }
		}
			
		/// <summary>
		/// Signal that we are going to start a new round and do the initalising
		/// on all objects necessary
		/// </summary>
		public void ResetRound( int numPlayersPlaying, int playerBitmap )
		{
			// Stores the player count and bitmap, zeroes the clock and resets the Hustle round, so
			// finish ranks fill from 0 upward and from numPlayersPlaying - 1 downward.
			m_numActivePlayers = numPlayersPlaying;
			m_activePlayerBitmap = playerBitmap;
			m_roundTime = 0.0f;
			m_scoringHustle.RoundReset( numPlayersPlaying );
		}

		/// <summary>
		/// Update the level time
		/// </summary>
		public void Update( GameTime time )
		{
			// Adds each frame's elapsed seconds; sixty frames of 1/60 s add 1.0 to RoundTime.
			m_roundTime += (float)time.ElapsedGameTime.TotalSeconds;
		}
		/// <summary>
		/// penilty given for restarting the level
		/// </summary>
		public void AddPenilityTime(float seconds)
		{
			// Restart penalties are added straight to the round clock, so a restart makes the
			// finish time longer by that many seconds.
			m_roundTime += seconds;
		}

		// Sound Stuff
		public SoundBank SoundBank { get { return m_soundBank; } }
		public WaveBank WaveBank { get { return m_waveBank; } }
		public WaveBank StreamingWaveBank { get { return m_streamingWaveBank; } }

		public void LoadSoundSystems( AudioEngine engine )
		{
			m_waveBank 			= new WaveBank( engine, @"Content\Audio\Wave Bank.xwb" );
			// The four-argument constructor opens this bank for streaming, with offset 0 and 256
			// as the packet size; the other two banks load in full.
			m_streamingWaveBank = new WaveBank( engine, @"Content\Audio\Streaming Wave Bank.xwb", 0, 256 );
			m_soundBank			= new SoundBank( engine, @"Content\Audio\Sound Bank.xsb" );
		}
		
		public Player.Team GetPlayersTeam( int playerId )
		{
			// An empty slot gives TEAM_INVALID rather than reading a team.
			if( m_players[ playerId ] != null )
			{
				return m_players[ playerId ].PlayerTeam;
			}
			else
			{
				return Player.Team.TEAM_INVALID;
			}
		}
		
		/// <summary>
		/// Get the active score for a player
		/// </summary>
		public int GetScore( int player )
		{
			return m_playerInfo[ player ].score;
		}
		
		public void AdjustScore( int player, int scoreChange )
		{
			m_playerInfo[ player ].score += scoreChange;

			// Scores never go below zero through this method: a score of 3 with a change of -5
			// becomes -2 and is reset to 0.
			if( m_playerInfo[ player ].score < 0 )
			{
				m_playerInfo[ player ].score = 0;
			}
		}

        public void ResetScorces()
        {
            // Zeroes every player's score and the Hustle totals, and resets the Hustle round for
            // four players; team scores in m_teamInfo are left unchanged.
            for (int i = 0; i < m_playerInfo.Length; i++)
            {
                m_playerInfo[i].score = 0;
            }

            m_scoringHustle.ResetScores();
        }
		
		public static GameWork Instance
		{
			get{ return instance; }
		}

		public Thrustman GetPlayer( int index )
		{
			return m_players[ index ];
		}

		/// <summary>
		/// Returns the player in that slot, exactly as GetPlayer does.
		/// </summary>
		public Thrustman GetNumPlayers( int index )
		{
			return m_players[ index ];
		}

		public void SetPlayer( Thrustman player, int index )
		{
			m_players[ index ] = player;
		}

		public Level Level
		{
			get{ return m_level; }
		}

		public void SetLevel( Level level )
		{
			m_level = level;
		}

		public void SetParticles( Particle particles )
		{
			m_particleSystem = particles;
		}
		
		public Particle ParticleSystem
		{
			get{ return m_particleSystem; }
		}
				
		/// <summary>
		/// Team scoring information support
		/// </summary>
		public void AdjustTeamScore( Player.Team team, int scoreChange )
		{
			// The team cast to int indexes the two-entry m_teamInfo, so only values 0 and 1 are
			// valid. Unlike AdjustScore, there is no clamp at zero.
			m_teamInfo[ (int)team ].score += scoreChange;
		}

		public int GetTeamScore( Player.Team team ) 
		{ 
			return m_teamInfo[ (int)team ].score; 
		}

		/// <summary>
		/// Presents the marketplace UI for purchase; this will generate an error dialog instead
		/// if the marketplace can't be shown.
		/// </summary>
		public void PurchaseGame(PlayerIndex player)
		{
			// Only trial mode shows anything; in the full game this call does nothing.
			if (Guide.IsTrialMode)
			{
				try
				{
					Guide.ShowMarketplace(player);
				}
				catch
				{
					// Any exception from ShowMarketplace is caught, and a one-button message box
					// is shown instead.
					GuideHelper.BeginShowMessageBox(player, "Unable to display the marketplace", 
						"This profile is unable to show the marketplace, please use a different controller or profile to purchase the game.", new string[] { "OK" }, 0, MessageBoxIcon.None, null, null);
				}
			}
		}

		/// <summary>
		/// Four medal counters per player, stored inside PlayerInfo.
		/// </summary>
		public struct MedalTally
		{
			public int bronze;
			public int silver;
			public int gold;
			public int brick;
		}
		
		/// <summary>
		/// Simple class used to store player specific information
		/// </summary>
		public struct PlayerInfo
		{
			public int score;
			public int selectedWeapon;
			public MedalTally medals;
		}
		
		/// <summary>
		/// Simple score record used to pass information between one
		/// level and the next
		/// </summary>
		public class ScoreRecord : IComparable<ScoreRecord>
		{
			public ScoreRecord( string n, string l, float t )
			{
				name = n;
				level = l;
				time = t;
			}
			
			public ScoreRecord()
			{
			}
			
			/// <summary>
			/// Sorts ascending by time. The result has the sign of time.CompareTo(other.time), so
			/// 12.5 against 20 gives -1 and the faster record comes first.
			/// </summary>
			public int CompareTo( ScoreRecord other )
			{
				return -( other.time.CompareTo( time ) );
			}
			
			public string name;
			public string level;
			public float time;
		};
		
		/// <summary>
		/// Team related information
		/// </summary>
		private struct TeamInfo
		{
			public int score;
		}

		/// <summary>
		/// Contains the list of saved profiles
		/// </summary>
		public class ProfileList
		{
			/// <summary>
			/// Serialized as repeated Name elements, newest first.
			/// </summary>
			[XmlElement("Name")]
			public List<string> m_names = new List<string>();

			const int MAX_PROFILES_TO_STORE = 16;

			public bool AddName(string name)
			{
				// A name already in the list returns false and leaves the list unchanged.
				foreach (string n in m_names)
				{
					if (n == name)
						return false;
				}

				// New names go to the front, and the list is cut back to 16 from the end. With 16
				// stored, adding a new name removes the entry that was last.
				m_names.Insert(0, name);
				if (m_names.Count > MAX_PROFILES_TO_STORE)
				{
					m_names.RemoveRange(MAX_PROFILES_TO_STORE, m_names.Count - MAX_PROFILES_TO_STORE);
				}
				return true;
			}
		}

		/// <summary>
		/// Returns the list of profiles that have been loaded
		/// </summary>
		public ProfileList Profiles { get { return m_profiles; } }

		/// <summary>
		/// Loads the list of profiles
		/// </summary>
		public bool LoadProfiles()
		{
			// Select and attempt to connect to the storage device
			FileContainer container = new FileContainer(profilesContainer);
			container.Load(false, false);

			bool notLoaded = true;
			// If the file is missing, no reader is made, or deserialization throws (caught and
			// ignored), notLoaded stays true. An empty ProfileList is then used, so Profiles is
			// not null after this call, and false tells the caller nothing was read.
			if (container.FileExists(profilesFilePath))
			{
				// Get a Stream for the directory of saved games
				Stream stream = container.OpenFile( profilesFilePath, FileMode.Open );
				XmlReader reader = XmlReader.Create(stream);
				if (reader != null)
				{
					try 
					{
						XmlSerializer x = new XmlSerializer(typeof(ProfileList));
						m_profiles = (x.Deserialize(reader) as ProfileList);
						notLoaded = false;
					}
					catch { }
				}
			}
			if (notLoaded)
			{
				m_profiles = new ProfileList();
				return false;
			}
			return true;
		}

		public PersistentPlayerData PlayerData { get { return m_persistentPlayerData; } }

		/// <summary>
		/// Loads the player data
		/// </summary>
		public void LoadPlayerData(PlayerIndex player)
		{
			// Skips the reload when the held data already belongs to this player, so repeat calls
			// for the same controller do not reread storage.
			if (m_persistentPlayerData != null && m_persistentPlayerData.GetPlayerId() == player)
				return;
			PersistentPlayerData.Load(player, ref m_persistentPlayerData);
		}

		/// <summary>
		/// Saves the profile list
		/// </summary>
		public bool SaveProfiles()
		{
			// Select and attempt to connect to the storage device
			FileContainer container = new FileContainer(profilesContainer);
			// FileMode.Create replaces any existing file, so the whole list is rewritten each
			// time. The writer is flushed before container.Save so the serialized XML is in the
			// stream when the container is saved.
			Stream stream = container.OpenFile( profilesFilePath, FileMode.Create );
			XmlWriter writer = XmlWriter.Create(stream);
			if (writer != null)
			{
				XmlSerializer x = new XmlSerializer(typeof(ProfileList));
				x.Serialize(writer, m_profiles);
				writer.Flush();
				container.Save(false, true, false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies player data to options
		/// </summary>
		public void ApplyPlayerData()
		{
			// Copies profile values into live settings. Control mode and rumble go to the slot
			// numbered by the profile's PlayerIndex, so LoadPlayerData must have run for the
			// intended player first.
			Game1.Instance.SoundVolume = PlayerData.SoundVolume;
			Game1.Instance.MusicVolume = PlayerData.MusicVolume;
			Options.ShowSharedScores = PlayerData.ShowGlobalScores;
			Options.SetControlMode( (int)PlayerData.GetPlayerId(), PlayerData.ControlMode);
			Options.SetControlRumble( (int)PlayerData.GetPlayerId(), PlayerData.UseRumble );
		}


		public class OptionsData
		{
			public enum ControlModeType
			{
				TRIGGERS_REVERSED,
				TRIGGERS_NORMAL,
				STICK_MODE,
				MODE_TOTAL
			};
			
			public enum GameModeType
			{
				GAMEMODE_TIME_TRIAL,
				GAMEMODE_HUSTLE,
				GAMEMODE_TURNS,
			};
			
			private bool m_thrusticlesPushPlayers = false;
			
			private ControlModeType[] controlMode;
			private bool[] controlRumble;
			private bool m_showSharedScores = true;
			private GameModeType m_gameMode;
			
			public OptionsData()
			{
				// Defaults for all four controllers: reversed triggers and rumble on.
				controlMode = new ControlModeType[ 4 ];
				controlMode[ 0 ] = ControlModeType.TRIGGERS_REVERSED;
				controlMode[ 1 ] = ControlModeType.TRIGGERS_REVERSED;
				controlMode[ 2 ] = ControlModeType.TRIGGERS_REVERSED;
				controlMode[ 3 ] = ControlModeType.TRIGGERS_REVERSED;
				
				controlRumble = new bool[ 4 ];
				controlRumble[ 0 ] = true;
				controlRumble[ 1 ] = true;
				controlRumble[ 2 ] = true;
				controlRumble[ 3 ] = true;
			}
			
			public bool ThrusticlesAffectPlayers
			{
				get{ return m_thrusticlesPushPlayers; }
				set{ m_thrusticlesPushPlayers = value; }
			}
			
			public static string GetControlModeString( ControlModeType type )
			{
				// Labels for display; MODE_TOTAL and any other value fall through to "Unknown".
				switch( type )
				{
				case ControlModeType.TRIGGERS_REVERSED: return "Reversed";
				case ControlModeType.TRIGGERS_NORMAL: return "Straight";
				case ControlModeType.STICK_MODE: return "Stick";
				default: return "Unknown";
				}
			}
			
			public bool ShowSharedScores {
				get { return m_showSharedScores; }
				set { m_showSharedScores = value; }
			}

			/// <summary>
			/// id indexes the four-entry arrays, so it must be 0 to 3.
			/// </summary>
			public ControlModeType GetControlMode( int id ){ return controlMode[ id ]; }
			public void SetControlMode( int id, ControlModeType controls ){ controlMode[ id ] = controls; }
			public bool GetControlRumble( int id ){ return controlRumble[ id ]; }
			public void SetControlRumble( int id, bool rumble ){ controlRumble[ id ] = rumble; }
			public GameModeType GameMode { get {return m_gameMode;} set {m_gameMode = value;} }
		}
		
		public OptionsData Options { get { return m_options; } }

		public TurnsModeData TurnsMode { get { return m_turnsModeControl; } }

		/// <summary>
		/// Keeper of the current player on the Hustle/Deathmatch mode.
		/// </summary>
		public class ScoringData
		{
			/// <summary>
			/// The first four values equal rank indices 0 to 3. They are cast to and from the
			/// finish counters and used as array indices. RANK_UNSET marks a player who has not
			/// finished this round.
			/// </summary>
			public enum Ranking
			{
				RANK_FIRST,
				RANK_SECOND,
				RANK_THIRD,
				RANK_FOURTH,

				RANK_UNSET,
				RANK_DEAD
			};

			public ScoringData()
			{
                // The arrays must exist before ResetScores writes to them. m_pointsAllocation is
                // filled afterwards, since the reset path does not read it.
                m_totalScore = new int[4];
                m_CurrenttotalScore = new int[4];
                m_rankByPlayer = new Ranking[4];
				m_playerByRank = new int[4];
				m_endTime = new float[4];

				ResetScores();

				m_pointsAllocation = new int[4];
				
				// Points per finishing position: first 3, second 2, third 1, fourth 0.
				m_pointsAllocation[0] = 3;
				m_pointsAllocation[1] = 2;
				m_pointsAllocation[2] = 1;
				m_pointsAllocation[3] = 0;
			}

			public int GetTotalPoints( int playerId ) { return m_totalScore[playerId]; }

            public int GetCurrentTotalPoints(int playerId) { return m_CurrenttotalScore[playerId]; }
			
            /// <summary>
            /// This resets all of the player's scores to zero total points
            /// </summary>
			public void ResetScores()
			{
				for(int i=0; i< 4; i++)
				{
					m_totalScore[i] = 0;
                    m_CurrenttotalScore[i] = 0;
                }		

				RoundReset( 4 );
			}

			/// <summary>
			/// Rest the round and initiailse some data
			/// </summary>
			public void RoundReset( int numParticipatingPlayers )
			{
				// Finishers fill ranks from both ends: successes from rank 0 upward, failures from
				// the last participating rank downward. With three players the failure counter
				// starts at 2.
				m_successfulPlayerIndex = 0;
				m_failedPlayerIndex = numParticipatingPlayers - 1;

				for( int i=0; i< 4; i++)
				{
					m_rankByPlayer[ i ] = Ranking.RANK_UNSET;
					m_playerByRank[ i ] = -1;
					m_endTime[ i ] = 0.0f;
				}
                // Clone makes m_CurrenttotalScore a separate copy of the totals at round start.
                // Points won during the round change only m_totalScore, so
                // GetCurrentOverallPosition keeps ranking by the standings from before the round.
                m_CurrenttotalScore = (int[])m_totalScore.Clone();
            }

			/// <summary>
			/// The first person to reach the target number of points
			/// wins
			/// </summary>
			public void SetTargetPoints( int targ )
			{
				m_targetPoints = targ;
			}

			public int GetTargetPoints()
			{
				return m_targetPoints;
			}

			/// <summary>
			/// Get the number of points awarded for the current position
			/// </summary>
			public int GetPointsAllcation( int rank )
			{
				return m_pointsAllocation[ rank ];
			}

			/// <summary>
			/// return -1 if no one has scored enough points yet
			/// </summary>
			public int GetWinner()
			{
				// A target of zero or less turns the win check off. Otherwise the lowest-numbered
				// player at or above the target is returned, even if a later player has more
				// points.
				if( m_targetPoints > 0 )
				{
					for( int p=0; p<4; ++p )
					{
						if( m_totalScore[ p ] >= m_targetPoints )
						{
							return p;
						}
					}
				}
				return -1;
			}
			
			private void BumpPoints( int playerId, int increment )
			{
				// For Overall Hustle Mode:
				m_totalScore[ playerId ] += increment;
			}
			
			public Ranking FailPlayer( int playerId )
			{				
				// Takes the worst free rank. With three players, the first to fail gets rank 2 and
				// 1 point, and the failure counter drops to 1.
				BumpPoints( playerId, m_pointsAllocation[ m_failedPlayerIndex ] );
				
				m_playerByRank[ m_failedPlayerIndex ] = playerId;
				m_rankByPlayer[ playerId ] = (Ranking)m_failedPlayerIndex;
				Ranking thisRanking = (Ranking)m_failedPlayerIndex;
				--m_failedPlayerIndex;

				m_endTime[ playerId ] = GameWork.Instance.RoundTime;

				return thisRanking;
			}
			
			public Ranking SucceedPlayer( int playerId )
			{				
				// Takes the best free rank. The first success gets rank 0 and 3 points, and the
				// success counter moves to 1.
				BumpPoints( playerId, m_pointsAllocation[ m_successfulPlayerIndex ] );

				m_playerByRank[ m_successfulPlayerIndex ] = playerId;
				m_rankByPlayer[ playerId ] = (Ranking)m_successfulPlayerIndex;
				Ranking thisRanking = (Ranking)m_successfulPlayerIndex;
				++m_successfulPlayerIndex;

				m_endTime[ playerId ] = GameWork.Instance.RoundTime;
				
				return thisRanking;
			}
			
			public bool AllPlayersFinished()
			{
				// The counters cross once every participating rank is taken. Three players with
				// one failure and two successes leave failure at 1 and success at 2, so this
				// returns true.
				return ( m_failedPlayerIndex < m_successfulPlayerIndex );
			}

			public Ranking GetRankByPlayer( int playerId )
			{
				return m_rankByPlayer[ playerId ];
			}
			
			public int GetPlayerByRank( Ranking rank )
			{
				return m_playerByRank[ (int) rank ];
			}

			public bool WasPlayerSuccessful( int playerId )
			{
				// Success ranks are handed out below the success counter, so a rank under it marks
				// a player who succeeded.
				return ( (int)GetRankByPlayer( playerId ) < m_successfulPlayerIndex );
			}
			
			public bool IsPlayerFinished( int playerId )
			{
				return( m_rankByPlayer[ playerId ] != Ranking.RANK_UNSET );
			}
			
			public int GetOverallPosition( int playerId )
			{
				int position = 0;
				
				for( int other = 0; other < 4; ++other )
				{
					// Counts the players ahead: a higher total, or an equal total with a lower id,
					// so ties are broken by id. Totals 5, 5, 3, 7 put player 1 at position 2,
					// behind players 3 and 0.
					if( m_totalScore[ playerId ] < m_totalScore[ other ] ||
						(
						  ( m_totalScore[ playerId ] == m_totalScore[ other ] ) &&
						  ( playerId > other )
						) )
					{
						if( playerId != other )
						{
							++position;
						}
					}
				}
				
				return position;
			}
			
			public int GetCurrentOverallPosition(int playerId)
			{
				int position = 0;

				for (int other = 0; other < 4; ++other)
				{
					// Uses the round-start copy and counts only strictly higher totals, so tied
					// players share a position. Totals 5, 5, 3, 7 put players 0 and 1 both at
					// position 1.
					if (m_CurrenttotalScore[playerId] < m_CurrenttotalScore[other] && playerId != other)
					{
						++position;
					}
				}

				return position;
			}
			
			private int m_targetPoints;
			
			private Ranking[] m_rankByPlayer;
			private int[] m_playerByRank;	
			
			private int m_successfulPlayerIndex;
			/// <summary>
			/// RoundReset replaces this value during construction.
			/// </summary>
			private int m_failedPlayerIndex = 3;
			private int[] m_pointsAllocation;
			private int[] m_totalScore;
            private int[] m_CurrenttotalScore;
			private float[] m_endTime;
		}

		public ScoringData Scoring { get { return m_scoringHustle; } }
		
		public string CurrentPlayerName { get { return m_currentPlayerName; } set { m_currentPlayerName = value; } }
		
		/// <summary>
		/// Starts as INVALID_PLAYER_NAME until a name is set through CurrentPlayerName.
		/// </summary>
		private string m_currentPlayerName = INVALID_PLAYER_NAME;
	}
}
