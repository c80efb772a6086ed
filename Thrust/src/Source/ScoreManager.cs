/*
 * Keeps per-level best times in a shared highscores table keyed by level name. The constructor
 * creates the table, registers it for live sharing and with a storage container, registers the
 * level list and subscribes to change events. Change events set a dirty flag, and Save writes only
 * while that flag is set and the game is not in trial mode.
 */
using Ixrero;

namespace Thrust.Source
{
    /// <summary>
    /// Keeps track of local and global highscores.
    /// </summary>
    public class ScoreManager
    {
        public static int MAX_HIGHSCORE_SIZE
        {
            get { return max_highscore_size; }
        }
        public static int MAX_LOCAL_HIGHSCORE_SIZE
        {
            get { return max_local_highscore_size; }
        }

        private const int TIME_TRIAL_SCORE_ID = 0;

        public static int max_highscore_size = 1000;
        public static int max_local_highscore_size = 100;

        private const string SCORE_TABLE_FILE = "HighScores";

        public string levelFile = "";

        protected bool m_loaded;
        protected bool m_dirty;

        private bool m_loadedTrialMode;
        private Ixrero.HighscoresTable<string, ThrustsHighscore> m_scoreTable;

        public ScoreManager()
        {
            m_scoreTable = new HighscoresTable<string, ThrustsHighscore>(MAX_HIGHSCORE_SIZE, MAX_LOCAL_HIGHSCORE_SIZE);
            Ixrero.LiveSharing.ILiveSharedDataProtocolRegistration.Register(m_scoreTable, 0u);
            m_scoreTable.RegisterContainerStart(SCORE_TABLE_FILE);

            // Starts with the opposite of the current trial state so that the first
            // LoadTierRecords call passes its early return and registers the levels.
            m_loadedTrialMode = !Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
            LoadTierRecords();

            m_scoreTable.HighscoresChanged += new System.EventHandler<HighscoresTable<string, ThrustsHighscore>.HighscoreEvent>(m_scoreTable_HighscoresChanged);
        }

        private void LoadTierRecords()
        {
            // Re-registers levels only when the trial state differs from the one recorded at the
            // last registration.
            if (m_loadedTrialMode == Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                return;

            Tiers.Instance.ReloadTiers();
            // One slot per level across all tiers, so the tiers together must hold at most 100
            // levels; i counts the filled slots.
            int[] levels = new int[100]; //must be fixed size
            int i = 0;
            System.Collections.Generic.List<Tiers.TierRecord> records = Tiers.Instance.GetTiers();
            foreach (var item in records)
            {
                foreach (var level in item.Levels)
                {
                    // Levels are given to the table as hash codes of their file names, not as the
                    // names themselves.
                    levels[i] = level.FileName.GetHashCode();
                    i++;
                }
            }

            m_scoreTable.RegisterList(ref levels, i);

            // Recorded only after registration succeeds, so the next call can compare against it.
            m_loadedTrialMode = Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
        }

        public void Load()
        {
            LoadTierRecords();
            m_scoreTable.Load(levelFile, false);
        }

        void m_scoreTable_HighscoresChanged(object sender, HighscoresTable<string, ThrustsHighscore>.HighscoreEvent e)
        {
            // Marks unsaved changes for Save to flush.
            m_dirty = true;
        }

        public bool SubmitScore(string playerName, string mapName, float time)
        {
            // Always reports success, because AddHighscore returns nothing here to check.
            m_scoreTable.AddHighscore(mapName, playerName, new ThrustsHighscore(time));
            return true;
        }

        public System.Collections.Generic.IEnumerable<ThrustsHighscore> GetScores(string level, bool onlyLocal)
        {
            if (!onlyLocal)
                return m_scoreTable.GetCombinedHighscores(level);
            return m_scoreTable.GetLocalHighscores(level);
        }

        public int GetScoresCount(string level, bool onlyLocal)
        {
            if (!onlyLocal)
                return m_scoreTable.GetCombinedHighscoresCount(level);
            return m_scoreTable.GetLocalHighscoresCount(level);
        }

        public void Save()
        {
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && m_dirty)
            {
                m_scoreTable.Save(levelFile, false);
                // Cleared only after a save is actually issued, so changes made during trial mode
                // stay pending.
                m_dirty = false;
            }
        }
    }
}
