/*
 * Holds a player's settings and disabled hints, serialized whole with XmlSerializer into
 * PlayerData.xml in the PlayerData container. Load opens that container for a pad and reads the
 * file. When the file is missing or unreadable, it falls back to defaults. It then binds the
 * result to that pad, and only after this binding does Save write anything. DisableHint saves
 * straight away, so each newly disabled hint reaches storage at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Ixrero.IO;

namespace Thrust.Source
{
    /// <summary>
    /// A player's settings, kept in that player's storage
    /// </summary>
    public class PersistentPlayerData
    {
        private const string CONTAINER_NAME = "PlayerData";
        private const string FILE_NAME = "PlayerData.xml";

        // a fresh one belongs to no player until Load gives it one
        private PlayerIndex? m_player;

        /// <summary>
        /// XmlSerializer writes and reads these public fields. A default stays in place when a
        /// saved file lacks that element. The private m_player is not serialized, which is why Load
        /// sets it after reading.
        /// </summary>
        public float SoundVolume = 1.0f;
        public float MusicVolume = 1.0f;
        public bool ShowGlobalScores = true;
        public GameWork.OptionsData.ControlModeType ControlMode = GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED;
        public bool UseRumble = true;

        /// <summary>
        /// Serialized as one repeated DisabledHint element per hint, with no wrapping list element.
        /// </summary>
        [XmlElement("DisabledHint")]
        public List<string> m_disabledHints = new List<string>();

        public PlayerIndex? GetPlayerId()
        {
            return m_player;
        }

        public bool IsHintDisabled(string hint)
        {
            return m_disabledHints.Contains(hint);
        }

        public void DisableHint(string hint)
        {
            // A hint already listed is not added again, and no save happens when nothing changed.
            if (!IsHintDisabled(hint))
            {
                m_disabledHints.Add(hint);
                Save();
            }
        }

        /// <summary>
        /// Saves the settings to their player's storage
        /// </summary>
        public void Save()
        {
            // Data never bound to a pad by Load has no player to save for, so it stays in memory
            // only.
            if (m_player == null)
                return;

            FileContainer container = new FileContainer(CONTAINER_NAME);
            // FileMode.Create replaces any earlier file of that name.
            Stream stream = container.OpenFile(FILE_NAME, FileMode.Create);
            new XmlSerializer(typeof(PersistentPlayerData)).Serialize(stream, this);
            container.Save(m_player.Value, false, true, false);
        }

        /// <summary>
        /// Loads a player's settings, or gives that player fresh ones
        /// </summary>
        public static void Load(PlayerIndex player, ref PersistentPlayerData data)
        {
            FileContainer container = new FileContainer(CONTAINER_NAME);
            container.Load(player, false, false);

            PersistentPlayerData loaded = null;
            Stream stream = container.OpenFile(FILE_NAME, FileMode.Open);
            // Two cases both end in fresh defaults: a null stream, taken as no saved file, and a
            // file that fails to deserialize. The empty catch drops the error.
            if (stream != null)
            {
                try
                {
                    loaded = new XmlSerializer(typeof(PersistentPlayerData)).Deserialize(stream) as PersistentPlayerData;
                }
                catch
                {
                }
            }

            // The caller's variable is replaced, not filled in, so other references to the old
            // object keep the old settings.
            data = loaded ?? new PersistentPlayerData();
            data.m_player = player;
        }
    }
}
