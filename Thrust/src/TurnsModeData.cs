/*
 * Tracks turn-based play among up to eight players: the roster, the number of turns each gets per
 * round, and whose turn it is. StartRound resets every player and moves to the first one. Callers
 * then register each run's time, check PlayerHasTurnsLeft, and call NextPlayer to hand over.
 * m_currentPlayer is -1 before a round and equals the player count after the last player, so
 * IsGameInProgress is false at both ends. SortPlayers then orders the roster by best time.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using static Thrust.Source.GameWork;

namespace Thrust
{
    public class TurnsModeData
    {
        /// <summary>
        /// One player's settings and results; a best time of 0 means no time has been recorded yet.
        /// </summary>
        public class PlayerRecord : IComparable<PlayerRecord>
        {
            private string m_name;
            private OptionsData.ControlModeType m_controls;
            private float m_bestTime;
            private int m_turnsHad;
            private bool m_rumble = true;
            private Thrustman.PlayerColour m_colour;

            public PlayerRecord(string name, OptionsData.ControlModeType controls,bool rumble, Thrustman.PlayerColour col)
            {
                m_name = name;
                m_controls = controls;
                m_rumble = rumble;
                m_bestTime = 0;
                m_turnsHad = 0;
                // The colour wraps into four values, so an input of 6 becomes 2.
                m_colour = (Thrustman.PlayerColour)((int)col % 4);
            }
            /// <summary>
            /// Orders by best time ascending and puts unrecorded (0) times last, so best times of
            /// 12.5, 0 and 10 sort as 10, 12.5, 0.
            /// </summary>
            public int CompareTo(PlayerRecord other)
            {
                if (m_bestTime == other.m_bestTime) return 0;
                if (m_bestTime == 0) return 1;
                if (other.m_bestTime == 0) return -1;
                if (m_bestTime < other.m_bestTime) return -1;
                if (m_bestTime > other.m_bestTime) return 1;
                return 0;
            }

            public string Name { get { return m_name; } }
            public Thrustman.PlayerColour Colour { get { return m_colour; } }
            public OptionsData.ControlModeType Controls { get { return m_controls; } set { m_controls = value; } }
            public bool Rumble { get { return m_rumble; } }

            /// <summary>
            /// Every call counts a turn. The time is kept when there is no best yet, or when it is
            /// nonzero and lower than the best, and the result is true only when the best changed.
            /// </summary>
            public bool RegisterTime(float time)
            {
                m_turnsHad++;
                if (m_bestTime == 0 || (time != 0 && time < m_bestTime))
                {
                    m_bestTime = time;
                    return true;
                }
                return false;
            }

            public float BestTime { get { return m_bestTime; } }

            public void ResetPlayer()
            {
                m_bestTime = 0;
                m_turnsHad = 0;
            }

            public int TurnsHad { get { return m_turnsHad; } }
            public override string ToString()
            {
                return m_name +" "+ m_controls.ToString();
            }
            /// <summary>
            /// Steps forward through the control modes and wraps from STICK_MODE back to
            /// TRIGGERS_REVERSED; this assumes those two are the lowest and highest values of the
            /// enum.
            /// </summary>
            public void ToggleControls()
            {
                if (m_controls >= OptionsData.ControlModeType.STICK_MODE)
                {
                    m_controls = OptionsData.ControlModeType.TRIGGERS_REVERSED;
                }
                else
                {
                    m_controls = m_controls + 1;
                }
            }
            /// <summary>
            /// Mirror of ToggleControls, wrapping from TRIGGERS_REVERSED up to STICK_MODE.
            /// </summary>
            public void ToggleControlsBack()
            {
                if (m_controls <= OptionsData.ControlModeType.TRIGGERS_REVERSED)
                {
                    m_controls = OptionsData.ControlModeType.STICK_MODE;
                }
                else
                {
                    m_controls = m_controls - 1;
                }
            }
            public void ToggleRumble()
            {
                m_rumble = !m_rumble;
            }
        }

        List<PlayerRecord> m_players = new List<PlayerRecord>();
        int m_turnsPerRound = 1;
        /// <summary>
        /// -1 means no round has started, and the player count means the round has finished.
        /// </summary>
        int m_currentPlayer = -1;

        public PlayerRecord CurrentPlayer
        {
            get
            {
                if (IsGameInProgress())
                {
                    return m_players[m_currentPlayer];
                }
                return null;
            }
        }
        public TurnsModeData()
        {

        }

        public void SetNumTurns(int numTurns)
        {
            m_turnsPerRound = numTurns;
        }
        /// <summary>
        /// Cycles through 1, 3, 5 and 11, then back to 1; any other value, such as one set by
        /// SetNumTurns, is left unchanged.
        /// </summary>
        public void MoreTurns()
        {
            switch (m_turnsPerRound)
            {
                case 1: m_turnsPerRound = 3; break;
                case 3: m_turnsPerRound = 5; break;
                case 5: m_turnsPerRound = 11; break;
                case 11: m_turnsPerRound = 1; break;
            }
        }

        public void LessTurns()
        {
            switch (m_turnsPerRound)
            {
                case 1: m_turnsPerRound = 11; break;
                case 3: m_turnsPerRound = 1; break;
                case 5: m_turnsPerRound = 3; break;
                case 11: m_turnsPerRound = 5; break;
            }
        }

        public void Clear()
        {
            m_players.Clear();
            m_currentPlayer = -1;
            m_turnsPerRound = 1;
        }

        public void StartRound()
        {
            foreach (PlayerRecord player in m_players)
            {
                player.ResetPlayer();
            }
            // Starting from -1 makes NextPlayer select index 0; with no players it goes straight
            // to 0, which equals the count, so no game is in progress.
            m_currentPlayer = -1;
            NextPlayer();
        }

        public bool IsGameInProgress()
        {
            return m_currentPlayer >= 0 && m_currentPlayer < m_players.Count;
        }

        public int NumTurns { get { return m_turnsPerRound; } }
        public int GetNumPlayers() { return m_players.Count; }
        public List<PlayerRecord> Players { get { return m_players; } }

        public bool AddPlayer(string name, OptionsData.ControlModeType controlStyle)
        {
            // Caps the roster at eight players. The colour comes from the count mod 4, so the
            // first and fifth players share a colour.
            if (GetNumPlayers() < 8)
            {
                m_players.Add(new PlayerRecord(name, controlStyle, true, (Thrustman.PlayerColour)(GetNumPlayers() % 4)));
                return true;
            }
            return false;
        }

        public void RemovePlayer(int index)
        {
            m_players.RemoveAt(index);
        }

        public bool IsNextPlayer()
        {
            return m_currentPlayer < GetNumPlayers() - 1;
        }

        public bool NextPlayer()
        {
            if (m_currentPlayer < GetNumPlayers() - 1)
            {
                m_currentPlayer++;
                return true;
            }
            // Past the last player, the index is parked at the count rather than left on the last
            // index, which makes IsGameInProgress false.
            m_currentPlayer = m_players.Count;
            return false;
        }

        public bool RegisterTime(float time)
        {
            // This method, PlayerHasTurnsLeft and FirstTurn all index the current player directly,
            // so they need IsGameInProgress to be true.
            return m_players[m_currentPlayer].RegisterTime(time);
        }

        public bool PlayerHasTurnsLeft()
        {
            return m_players[m_currentPlayer].TurnsHad < m_turnsPerRound;
        }

        public void ClearPlayers()
        {
            m_players.Clear();
        }
        public bool FirstTurn() { return m_players[m_currentPlayer].TurnsHad == 0; }
        public void SortPlayers()
        {
            // Uses PlayerRecord.CompareTo; the reordering changes which player m_currentPlayer
            // points at.
            m_players.Sort();
        }
    }
}
