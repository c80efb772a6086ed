/*
 * Keeps ranked score lists per table id in three dictionaries: the loaded map's global scores (its
 * own plus received ones), its local-only scores, and a scratch "connect" set used to read or
 * update another registered map's stored scores. Maps are found by integer hash in the list given
 * to RegisterList. Each map's scores live in a FileContainer named by the RegisterContainerStart
 * prefix plus the hash's index, so both calls must come before any hash-based Load, Save, Transmit
 * or Recieve. Transmit and Recieve carry the live-sharing protocol: each message is a map hash
 * followed by a serialized dictionary, and received scores are merged into either the loaded map
 * or the stored copy of another registered map. The getters, AddHighscore, Transmit, Recieve and
 * the container methods lock on the instance, and HighscoresChanged fires when Recieve,
 * AddHighscore or Debug_AddGlobalHighscore changes a table.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Ixrero.IO;
using Ixrero.LiveSharing;

namespace Ixrero
{
    public partial class HighscoresTable<TTableId, TRecordData> : ILiveSharedDataProtocol
        where TTableId : IEquatable<TTableId>
        where TRecordData : Highscore, IComparable<TRecordData>
    { 
        /// <summary>
        /// Uses a cap of 200 scores for both the global and the local lists.
        /// </summary>
        public HighscoresTable()
            : this(200, 200)
        {           
        }

        /// <summary>
        /// Position in m_hashList of the stored map that Transmit will send next; it wraps to 0
        /// after m_hashListCount.
        /// </summary>
        protected int m_transmit_idx = 0;
        protected int m_last_added_idx = 0;
        /// <summary>
        /// Cap for every ScoreTable built for the global and connect dictionaries.
        /// </summary>
        protected int m_max_list_size = 200;
        /// <summary>
        /// Cap for every ScoreTable in the local dictionary.
        /// </summary>
        protected int m_max_local_list_size = 200;
        /// <summary>
        /// Flipped by every Transmit call; when true, or when no map is loaded, the next message is
        /// a stored map from m_hashList rather than the loaded one.
        /// </summary>
        protected bool m_trans_idx = false;
        /// <summary>
        /// Scores of the currently loaded map, keyed by table id: locally added records plus
        /// records merged from received messages and from the Global.Highscores file.
        /// </summary>
        Dictionary<TTableId, ScoreTable> m_globalHighscores = new Dictionary<TTableId, ScoreTable>();
        /// <summary>
        /// Only this machine's own records for the loaded map, saved to Local.Highscores.
        /// </summary>
        Dictionary<TTableId, ScoreTable> m_localHighscores = new Dictionary<TTableId, ScoreTable>();
        /// <summary>
        /// Global tables of some other registered map, filled by LoadConnect and emptied by
        /// UnloadConnect around each Transmit or Recieve that touches a map other than the loaded
        /// one.
        /// </summary>
        Dictionary<TTableId, ScoreTable> m_connectGlobalHighscores = new Dictionary<TTableId, ScoreTable>();
        /// <summary>
        /// Hash of the map whose tables are in the two dictionaries above, or -1 when none is
        /// loaded; set by Load(int) and reset by Unload.
        /// </summary>
        int m_userLoadedHash = -1;
        /// <summary>
        /// Hash of the map held in m_connectGlobalHighscores, or -1 when none is held.
        /// </summary>
        int m_connectLoadedHash = -1;
        /// <summary>
        /// Prefix of container names; with prefix Scores, the map at index 3 in m_hashList is
        /// stored in container Scores3.
        /// </summary>
        string m_fileContainerName = "";

        public HighscoresTable(int MAX_LIST_SIZE, int MAX_LOCAL_LIST_SIZE)
        {
            m_max_list_size = MAX_LIST_SIZE;
            m_max_local_list_size = MAX_LOCAL_LIST_SIZE;
        }

        /// <summary>
        /// Invoked inside lock(this) in Recieve and AddHighscore, so handlers run while the
        /// instance lock is held.
        /// </summary>
        EventHandler<HighscoreEvent> m_highscoresChanged;
        public event EventHandler<HighscoreEvent> HighscoresChanged
        {
            // Synchronized makes each accessor run while holding a lock on the instance.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { m_highscoresChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { m_highscoresChanged -= value; }
        }
        
        /// <summary>
        /// Writes one message: an int map hash followed by the Serialize layout. Calls alternate
        /// through m_trans_idx. With a map loaded and three maps registered, successive calls send
        /// loaded, map0, loaded, map1, loaded, map2, loaded, map0. With no map loaded, every call
        /// sends the next stored map.
        /// </summary>
        public void Transmit(BinaryWriter ouputStream)
        {
            lock (this)
            {
                //find what to send
                if (m_trans_idx || m_userLoadedHash == -1)
                {
                    // Requires RegisterList to have been called. UnloadConnect below resets
                    // m_connectLoadedHash, so the container is read from storage on every such
                    // call. The hash written next is the one LoadConnect just set.
                    LoadConnect(m_hashList[m_transmit_idx], false);
                    ouputStream.Write(m_connectLoadedHash);
                    Serialize(ouputStream, m_connectGlobalHighscores);
                    UnloadConnect();
                    // Round-robin advance; with 3 maps the index runs 0, 1, 2, 0.
                    m_transmit_idx++;

                    if (m_transmit_idx >= m_hashListCount)
                        m_transmit_idx = 0;
                }
                else
                {
                    ouputStream.Write(m_userLoadedHash);
                    Serialize(ouputStream, m_globalHighscores);
                }

                m_trans_idx = !m_trans_idx;
            }
        }

        /// <summary>
        /// Reads one message written by Transmit. If the hash is the loaded map's, its tables are
        /// merged into m_globalHighscores and stay only in memory until Save. If it is another
        /// registered map, that map's stored global tables are loaded, merged, written back and
        /// released. For an unregistered hash only the int is read and nothing changes.
        /// </summary>
        public void Recieve(BinaryReader inputStream)
        {
            lock (this)
            {
                int hash = inputStream.ReadInt32();
                bool newScores = false;
                if (hash == m_userLoadedHash)
                {
                    // Received records are flagged non-local, and each table is built with the
                    // m_max_list_size cap before merging.
                    Dictionary<TTableId, ScoreTable> dict = Deserialize(inputStream, false, m_max_list_size);
                    newScores = Merge(m_globalHighscores, dict);
                }
                else if (LoadConnect(hash, false))
                {
                    Dictionary<TTableId, ScoreTable> dict = Deserialize(inputStream, false, m_max_list_size);
                    newScores = Merge(m_connectGlobalHighscores, dict);
                    SaveConnect(hash, false);
                    UnloadConnect();
                }

                // RecievedNewScores is true here, which separates network updates from
                // AddHighscore's false.
                if (newScores && m_highscoresChanged != null)
                    m_highscoresChanged(this, new HighscoreEvent(this, true));
            }
        }

        /// <summary>
        /// Event data for HighscoresChanged; RecievedNewScores is true from Recieve and
        /// Debug_AddGlobalHighscore and false from AddHighscore.
        /// </summary>
        public class HighscoreEvent : EventArgs
        {
            public HighscoreEvent(HighscoresTable<TTableId, TRecordData> table, bool recievedNewScores)
            {
                Table = table;
                RecievedNewScores = recievedNewScores;
            }

            public HighscoresTable<TTableId, TRecordData> Table { get; private set; }
            public bool RecievedNewScores { get; private set; }
        }
        
        /// <summary>
        /// Returns the new array made by ScoreTable.Scores, so callers may enumerate it after the
        /// lock is released; an unknown table id yields the shared empty array.
        /// </summary>
        public IEnumerable<TRecordData> GetGlobalHighscores(TTableId table)
        {
            lock (this)
            {
                ScoreTable highscores;
                if (m_globalHighscores.TryGetValue(table, out highscores))
                {
                    //the scores have already been sorted
                    return highscores.Scores;
                }
                else
                {
                    return EmptyTable;
                }
            }
        }

        /// <summary>
        /// Same as GetGlobalHighscores, but reads the local-only tables.
        /// </summary>
        public IEnumerable<TRecordData> GetLocalHighscores(TTableId table)
        {
            lock (this)
            {
                ScoreTable highscores;
                if (m_localHighscores.TryGetValue(table, out highscores))
                {
                    //the scores have already been sorted
                    return highscores.Scores;
                }
                else
                {
                    return EmptyTable;
                }
            }
        }

        /// <summary>
        /// Counts without copying the scores; returns 0 for an unknown table id.
        /// </summary>
        public int GetGlobalHighscoresCount(TTableId table)
        {
            lock (this)
            {
                ScoreTable highscores;
                if (m_globalHighscores.TryGetValue(table, out highscores))
                {
                    return highscores.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int GetLocalHighscoresCount(TTableId table)
        {
            lock (this)
            {
                ScoreTable highscores;
                if (m_localHighscores.TryGetValue(table, out highscores))
                {
                    return highscores.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Builds the same combined list as GetCombinedHighscores and returns its length, so each
        /// call costs a full sort and duplicate pass. The result is not the sum of the global and
        /// local counts.
        /// </summary>
        public int GetCombinedHighscoresCount(TTableId table)
        {
            lock (this)
            {
                IEnumerable<TRecordData> combinedGlobal = GetGlobalHighscores(table);
                IEnumerable<TRecordData> combinedLocal = GetLocalHighscores(table);

                if (combinedGlobal != null && combinedLocal != null)
                {
                    // AddHighscore passes the same record, flagged local, to both tables, so a
                    // player's score appears twice here. For example, local [Ann 500] and global
                    // [Ann 500, Bob 400] concatenate to three entries. The filter drops the second
                    // Ann because both are local, which gives a count of 2.
                    List<TRecordData> combined = combinedLocal.Concat(combinedGlobal).ToList();
                    SortAndClipList(combined, new HighScoreDuplicatePlayerFilter(true), m_max_list_size);
                    return combined.Count;
                }
                else if (combinedLocal != null)
                {
                    return GetLocalHighscoresCount(table);
                }
                else if (combinedGlobal != null)
                {
                    return GetGlobalHighscoresCount(table);
                }

                return 0;
            }
        }
        

        /// <summary>
        /// Merges the local and global tables into a new list, sorted best first, with duplicates
        /// removed by HighScoreDuplicatePlayerFilter(true) and the length capped at
        /// m_max_list_size.
        /// </summary>
        public IEnumerable<TRecordData> GetCombinedHighscores(TTableId table)
        {
            lock (this)
            {
                IEnumerable<TRecordData> combinedGlobal = GetGlobalHighscores(table);
                IEnumerable<TRecordData> combinedLocal = GetLocalHighscores(table);

                if (combinedGlobal != null && combinedLocal != null)
                {
                    var combined = combinedLocal.Concat(combinedGlobal).ToList();
                    SortAndClipList(combined, new HighScoreDuplicatePlayerFilter(true), m_max_list_size);
                    return combined;
                }
                else if (combinedLocal != null)
                {
                    return combinedLocal;
                }
                else if (combinedGlobal != null)
                {
                    return combinedGlobal;
                }
                else
                {
                    return EmptyTable;
                }
            }
        }

        /// <summary>
        /// Layout: an int table count, then for each table its key via BinarySerializerHelper, an
        /// int score count and each record; Deserialize reads the same layout. Scores is a single
        /// snapshot, so the count written matches the records that follow it.
        /// </summary>
        private static void Serialize(BinaryWriter writer, IDictionary<TTableId, ScoreTable> dictionary)
        {
            writer.Write(dictionary.Count);

            foreach (var row in dictionary)
            {
                Ixrero.Serialization.BinarySerializerHelper.Serialize(writer, row.Key);

                var table = row.Value;
                var scores = table.Scores;

                writer.Write(scores.Length);

                for (int i = 0; i < scores.Length; ++i)
                {
                    Ixrero.Serialization.BinarySerializerHelper.Serialize<TRecordData>(writer, scores[i]);
                }
            }
        }

        /// <summary>
        /// Writes a table count of 1, then only the table at position transmit_idx in the
        /// dictionary's enumeration order, limited to records [quarter*250, quarter*250+250). It
        /// returns true when that slice reaches the last record. For 600 scores, quarter 1 writes
        /// 250-499 and returns false, and quarter 2 writes 500-599 and returns true.
        /// </summary>
        private static bool TransmitSerialize(BinaryWriter writer, IDictionary<TTableId, ScoreTable> dictionary, int transmit_idx, int quarter)
        {
            int idx = 0;
            writer.Write(1);
            foreach (var row in dictionary)
            {
                if (idx == transmit_idx)
                {
                    Ixrero.Serialization.BinarySerializerHelper.Serialize(writer, row.Key);

                    var table = row.Value;
                    var scores = table.Scores;
                    int start = (quarter * 250);
                    int end = start + 250;                    
                    // A start past the end is pulled back to the last record, so with 300 scores
                    // quarter 2 writes only record 299. If transmit_idx is past the last table,
                    // only the count is written and the method returns true.
                    if (start >= scores.Length)
                        start = scores.Length - 1;
                    if (end >= scores.Length)
                        end = scores.Length;
                    writer.Write(end - start);

                    for (int i = start; i < end; ++i)
                    {
                        Ixrero.Serialization.BinarySerializerHelper.Serialize<TRecordData>(writer, scores[i]);
                    }
                    return end == scores.Length;
                }
                idx++;
            }
            return true;
        }

        /// <summary>
        /// Same single-table layout as the method above, but writes the whole table at
        /// transmit_idx.
        /// </summary>
        private static bool TransmitSerialize(BinaryWriter writer, IDictionary<TTableId, ScoreTable> dictionary, int transmit_idx)
        {
            int idx = 0;
            writer.Write(1);
            foreach (var row in dictionary)
            {
                if (idx == transmit_idx)
                {
                    Ixrero.Serialization.BinarySerializerHelper.Serialize(writer, row.Key);

                    var table = row.Value;
                    var scores = table.Scores;

                    writer.Write(scores.Length);

                    for (int i = 0; i < scores.Length; ++i)
                    {
                        Ixrero.Serialization.BinarySerializerHelper.Serialize<TRecordData>(writer, scores[i]);
                    }
                    return true;
                }
                idx++;
            }
            return true;
        }

        /// <summary>
        /// Reads the Serialize layout. Every record's IsLocal is overwritten with isLocal, and each
        /// table is rebuilt through AddHighscores with MAX_LIST_SIZE as its cap. A repeated key
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<TTableId, ScoreTable> Deserialize(BinaryReader reader, bool isLocal, int MAX_LIST_SIZE)
        {
            int count = reader.ReadInt32();
            Dictionary<TTableId, ScoreTable> tables = new Dictionary<TTableId, ScoreTable>(count);

            for (int i = 0; i < count; ++i)
            {
                TTableId key = Ixrero.Serialization.BinarySerializerHelper.Deserialize<TTableId>(reader);

                int numScores = reader.ReadInt32();
                TRecordData[] records = new TRecordData[numScores];

                for (int j = 0; j < numScores; ++j)
                {
                    TRecordData record = Ixrero.Serialization.BinarySerializerHelper.Deserialize<TRecordData>(reader);
                    record.IsLocal = isLocal;
                    records[j] = record;
                }

                ScoreTable table = new ScoreTable(MAX_LIST_SIZE);
                table.AddHighscores(records);

                tables.Add(key, table);
            }

            return tables;
        }

        private partial class ScoreTable
        {
            /// <summary>
            /// The argument becomes maxLength, this table's size cap.
            /// </summary>
            public ScoreTable(int MaximumNumberOfScores)
            {
                maxLength = MaximumNumberOfScores;
            }

            private readonly int maxLength;
            private LinkedList<TRecordData> sortedScores = new LinkedList<TRecordData>();
            private Dictionary<string, LinkedListNode<TRecordData>> playersHighestScore = new Dictionary<string, LinkedListNode<TRecordData>>();

            /// <summary>
            /// Copies the sorted list into a new array under the table's own lock; the array is
            /// new, but the record objects in it are not copied.
            /// </summary>
            public TRecordData[] Scores
            {
                get
                {
                    lock (this)
                    {
                        return sortedScores.ToArray();
                    }
                }
            }

            public int Count
            {
                get
                {
                    lock (this)
                    {
                        return sortedScores.Count;
                    }

                }
            }
        }


        /// <summary>
        /// Sorts best first by negating CompareTo, removes every entry the comparer matches with an
        /// earlier one, then keeps the first MAX_LIST_SIZE. After the sort an earlier entry is a
        /// better one, so each player's surviving entry is their best. The duplicate pass compares
        /// each entry with all entries before it, so its cost grows quadratically with list length.
        /// </summary>
        private static void SortAndClipList(List<TRecordData> list, IEqualityComparer<TRecordData> comparer, int MAX_LIST_SIZE)
        {
            // Sort by best score, then oldest time
            list.Sort((left, right) => -left.CompareTo(right));

            // Need to make sure that the same player doesn't figure twice in the highscores table
            int listIndex = 0;
            while (listIndex < list.Count)
            {
                // Take(listIndex) covers only entries already kept, because removals happen at
                // listIndex and shift later entries down.
                if (list.Take(listIndex).Contains(list[listIndex], comparer))
                {
                    list.RemoveAt(listIndex);
                }
                else
                {
                    listIndex++;
                }
            }

            if (list.Count > MAX_LIST_SIZE)
            {
                // With 230 entries and a cap of 200, this removes indices 200-229.
                list.RemoveRange(MAX_LIST_SIZE, (list.Count - MAX_LIST_SIZE));
            }
        }

        /// <summary>
        /// Folds source into dest and reports whether anything changed. An existing table takes
        /// source's records through AddHighscores, and a true result from that call counts as new
        /// scores. A table id that dest lacks is moved in as the same ScoreTable object, so
        /// source's tables then belong to dest.
        /// </summary>
        private static bool Merge(Dictionary<TTableId, ScoreTable> dest, Dictionary<TTableId, ScoreTable> source)
        {
            bool newScores = false;
            foreach (KeyValuePair<TTableId, ScoreTable> row in source)
            {
                ScoreTable highscores;
                if (dest.TryGetValue(row.Key, out highscores))
                {
                    // Table already exists, so merge
                    if (highscores.AddHighscores(row.Value.Scores))
                    {
                        newScores = true;
                    }
                }
                else
                {
                    // Don't have this table so move it across
                    dest.Add(row.Key, row.Value);
                    newScores = true;
                }

            }
            return newScores;
        }

        /// <summary>
        /// Creates the table with the given cap on first use, then adds one record and returns the
        /// result of AddHighscores.
        /// </summary>
        static bool AddHighscore(Dictionary<TTableId, ScoreTable> dict, TTableId table, TRecordData score, int MAX_LIST_SIZE)
        {
            ScoreTable highscores;
            if (!dict.TryGetValue(table, out highscores))
            {
                dict[table] = highscores = new ScoreTable(MAX_LIST_SIZE);
            }
            return highscores.AddHighscores(new TRecordData[] { score });
        }
        
        /// <summary>
        /// Stamps the record with the name, IsLocal = true and the current local time, overwriting
        /// what the caller set. The same object then goes to the local table and to the global
        /// table. The event fires once, with RecievedNewScores false, if either table changed.
        /// </summary>
        public void AddHighscore(TTableId table, string PlayerName, TRecordData record) 
        {
            lock (this)
            {
                record.Name = PlayerName;
                record.IsLocal = true;
                record.When = DateTime.Now;

                bool changed = AddHighscore(m_localHighscores, table, record, m_max_local_list_size);
                // Also add to global, but flag as a local
                if (AddHighscore(m_globalHighscores, table, record, m_max_list_size))
                {
                    changed = true; 
                }
                if (m_highscoresChanged != null && changed)
                {
                    m_highscoresChanged(this, new HighscoreEvent(this, false));
                }
            }
        }

        /// <summary>
        /// Returns the position of table in the dictionary's enumeration order, matching by
        /// ToString() rather than Equals. This is the same position TransmitSerialize counts as
        /// transmit_idx. An absent table also returns 0, the same as the first entry.
        /// </summary>
        private int GetHighscoreIdx(Dictionary<TTableId, ScoreTable> dictionary, TTableId table)
        {
            int i = 0;
            foreach (var row in dictionary)
            {
                if (row.Key.ToString() == table.ToString())
                {
                    return i;
                }
                i++;
            }
            return 0;
        }

        /// <summary>
        /// Looks up the gamer signed in at idx and uses their Gamertag as the player name.
        /// </summary>
        public void AddHighscore(TTableId table, PlayerIndex idx, TRecordData record)
        {
            this.AddHighscore(table, Gamer.SignedInGamers[idx], record);
        }

        public void AddHighscore(TTableId table, SignedInGamer player, TRecordData record)
        {
            this.AddHighscore(table, player.Gamertag, record);
        }

        /// <summary>
        /// Adds a non-local record to the global table only and raises the event with
        /// RecievedNewScores true, the same way a received score does.
        /// </summary>
        public void Debug_AddGlobalHighscore(TTableId table, string PlayerName, TRecordData record)
        {
            record.Name = PlayerName;
            record.IsLocal = false;
            record.When = DateTime.Now;

            if (AddHighscore(m_globalHighscores, table, record, m_max_list_size))
            {
                if (m_highscoresChanged != null)
                    m_highscoresChanged(this, new HighscoreEvent(this, true));
            }
        }

        /// <summary>
        /// Overwrites Global.Highscores and Local.Highscores in the container with the in-memory
        /// tables, skipping a file whose stream comes back null. The data reaches storage when the
        /// caller saves the container.
        /// </summary>
        public void Save(FileContainer container)
        {
            lock (this)
            {
                Stream stream = container.OpenFile("Global.Highscores", FileMode.Create);
                if (stream != null)
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    Serialize(writer, m_globalHighscores);
                }

                stream = container.OpenFile("Local.Highscores", FileMode.Create);
                if (stream != null)
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    Serialize(writer, m_localHighscores);
                }
            }
        }

        /// <summary>
        /// Writes only the connect tables, as this container's Global.Highscores.
        /// </summary>
        public void SaveConnect(FileContainer container)
        {
            lock (this)
            {
                Stream stream = container.OpenFile("Global.Highscores", FileMode.Create);
                if (stream != null)
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    Serialize(writer, m_connectGlobalHighscores);
                }
            }
        }

        /// <summary>
        /// Merges the two files into the existing dictionaries instead of replacing them; Load(int)
        /// calls Unload first to start empty. Records from the global file are flagged non-local
        /// and those from the local file local. Any exception silently ends loading, and a global
        /// merge already done is kept.
        /// </summary>
        public void Load(FileContainer container)
        {
            lock (this)
            {
                try
                {
                    Stream stream = container.OpenFile("Global.Highscores", FileMode.Open);
                    if (stream != null)
                    {
                        BinaryReader reader = new BinaryReader(stream);
                        Dictionary<TTableId, ScoreTable> dict = Deserialize(reader, false, m_max_list_size);
                        Merge(m_globalHighscores, dict);
                    }

                    stream = container.OpenFile("Local.Highscores", FileMode.Open);
                    if (stream != null)
                    {
                        BinaryReader reader = new BinaryReader(stream);
                        Dictionary<TTableId, ScoreTable> dict = Deserialize(reader, true, m_max_local_list_size);
                        Merge(m_localHighscores, dict);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Replaces the connect dictionary with the container's global file; on failure the
        /// previous contents remain.
        /// </summary>
        public void LoadConnect(FileContainer container)
        {
            lock (this)
            {
                try
                {
                    Stream stream = container.OpenFile("Global.Highscores", FileMode.Open);
                    if (stream != null)
                    {
                        BinaryReader reader = new BinaryReader(stream);
                        m_connectGlobalHighscores = Deserialize(reader, false, m_max_list_size);
                    }
                }
                catch
                {
                }
            }
        }

        public void RegisterContainerStart(string FileContainerName)
        {
            m_fileContainerName = FileContainerName;
        }

        int[] m_hashList;
        int m_hashListCount;

        /// <summary>
        /// Copies the first count hashes. Each hash's position becomes the suffix of its container
        /// name and sets the order Transmit cycles through.
        /// </summary>
        public void RegisterList(ref int[] hlist, int count)
        {
            m_hashListCount = count;
            m_hashList = new int[m_hashListCount];

            for (int hidx = 0; hidx < count; hidx++)
            {
                m_hashList[hidx] = hlist[hidx];
            }
        }

        /// <summary>
        /// The string's GetHashCode must equal a value passed to RegisterList, or nothing is saved.
        /// </summary>
        public void Save(string mapName, bool ForceDeviceSelect)
        {
            Save(mapName.GetHashCode(), ForceDeviceSelect);
        }

        /// <summary>
        /// Writes the in-memory tables, whichever map they were loaded for, to the container of the
        /// first registered entry equal to mapHash; an unregistered hash saves nothing.
        /// </summary>
        public void Save(int mapHash, bool ForceDeviceSelect)
        {
            for (int hidx = 0; hidx < m_hashListCount; hidx++)
            {
                if (mapHash == m_hashList[hidx])
                {
                    string fn = m_fileContainerName + hidx.ToString();

                    FileContainer container = new FileContainer(fn);
                    Save(container);
                    container.Save(true, true, ForceDeviceSelect);
                    break;
                }
            }
        }

        /// <summary>
        /// Loads the map's container first, replaces only its Global.Highscores with the connect
        /// tables, then saves it back; Recieve uses this for maps other than the loaded one.
        /// </summary>
        public void SaveConnect(int mapHash, bool ForceDeviceSelect)
        {
            for (int hidx = 0; hidx < m_hashListCount; hidx++)
            {
                if (mapHash == m_hashList[hidx])
                {
                    string fn = m_fileContainerName + hidx.ToString();

                    FileContainer container = new FileContainer(fn);
                    container.Load(false, ForceDeviceSelect);
                    SaveConnect(container);
                    container.Save(true, true, ForceDeviceSelect);
                    break;
                }
            }
        }

        /// <summary>
        /// Saves to a named container under a player account, not to a registered map.
        /// </summary>
        public void Save(PlayerIndex SaveToAccount, string FileContainerName, bool ForceDeviceSelect)
        {
            FileContainer container = new FileContainer(FileContainerName);
            Save(container);
            container.Save(SaveToAccount, true, true, ForceDeviceSelect);
        }

        public bool Load(string mapName, bool ForceDeviceSelect)
        {
            return Load(mapName.GetHashCode(), ForceDeviceSelect);
        }

        /// <summary>
        /// Returns false for an unregistered hash. If that map is already loaded, nothing is read;
        /// otherwise both dictionaries are cleared and refilled from the map's container.
        /// m_userLoadedHash is set even when Load(container) swallowed an error, so the map then
        /// counts as loaded with whatever was read.
        /// </summary>
        public bool Load(int mapHash, bool ForceDeviceSelect)
        {
            int hidx = -1;
            for (int i = 0; i < m_hashListCount; i++)
            {
                if (mapHash == m_hashList[i])
                {
                    hidx = i;
                    break;
                }
            }

            if (hidx == -1)
            {
                return false;
            }

            if (m_userLoadedHash != m_hashList[hidx])
            {
                Unload();
                string fn = m_fileContainerName + hidx.ToString();

                FileContainer container = new FileContainer(fn);
                container.Load(false, ForceDeviceSelect);
                Load(container);

                m_userLoadedHash = m_hashList[hidx];
            }

            return true;
        }

        /// <summary>
        /// Same lookup and caching as Load(int), applied to the connect dictionary and
        /// m_connectLoadedHash.
        /// </summary>
        public bool LoadConnect(int mapHash, bool ForceDeviceSelect)
        {
            int hidx = -1;
            for (int i = 0; i < m_hashListCount; i++)
            {
                if (mapHash == m_hashList[i])
                {
                    hidx = i;
                    break;
                }
            }

            if (hidx == -1)
            {
                return false;
            }

            if (m_connectLoadedHash != m_hashList[hidx])
            {
                UnloadConnect();
                string fn = m_fileContainerName + hidx.ToString();

                FileContainer container = new FileContainer(fn);
                container.Load(false, ForceDeviceSelect);
                LoadConnect(container);

                m_connectLoadedHash = m_hashList[hidx];
            }

            return true;
        }

        /// <summary>
        /// Merges a named container from a player account into the current tables without clearing
        /// them or changing m_userLoadedHash.
        /// </summary>
        public void Load(PlayerIndex LoadFromAccount, string FileContainerName, bool ForceDeviceSelect)
        {
            FileContainer container = new FileContainer(FileContainerName);
            container.Load(LoadFromAccount, false, ForceDeviceSelect);
            Load(container);
        }

        /// <summary>
        /// Resetting m_userLoadedHash to -1 makes every later Transmit call send a stored map.
        /// </summary>
        public void Unload()
        {
            m_globalHighscores.Clear();
            m_localHighscores.Clear();

            m_userLoadedHash = -1;
        }

        public void UnloadConnect()
        {
            m_connectGlobalHighscores.Clear();

            m_connectLoadedHash = -1;
        }

        /// <summary>
        /// Shared zero-length array returned for unknown table ids.
        /// </summary>
        private static IEnumerable<TRecordData> EmptyTable = new TRecordData[0] { };

        /// <summary>
        /// Treats two records as equal when their names match and x compares at least as high as y,
        /// so the result depends on argument order.
        /// </summary>
        private class CombinedHighscoreFilter : IEqualityComparer<TRecordData>
        {
            #region IEqualityComparer<TRecordData> Members

            public bool Equals(TRecordData x, TRecordData y)
            {
                return (x.Name.Equals(y.Name) && (x.CompareTo(y) >= 0));
            }

            public int GetHashCode(TRecordData obj)
            {
                return obj.GetHashCode();
            }

            #endregion
        }
        /// <summary>
        /// With combineLocalAndGlobal false, any two records with the same name are duplicates.
        /// With it true, same-name records with the same IsLocal flag are duplicates. A local and a
        /// global record are duplicates only when the local one compares higher, in either argument
        /// order; otherwise both are kept.
        /// </summary>
        private class HighScoreDuplicatePlayerFilter : IEqualityComparer<TRecordData>
        {
            private bool combineLocalAndGlobal;

            public HighScoreDuplicatePlayerFilter()
                : this(false)
            {
            }
            public HighScoreDuplicatePlayerFilter(bool CombineLocalAndGlobal)
            {
                combineLocalAndGlobal = CombineLocalAndGlobal;
            }

            #region IEqualityComparer<TRecordData> Members

            public bool Equals(TRecordData x, TRecordData y)
            {
                if (x.Name.Equals(y.Name))
                {
                    if (!combineLocalAndGlobal || x.IsLocal == y.IsLocal)
                    {
                        // Only filter out a player being duplicated if we're only dealing with local scores or only dealing with global scores
                        return true;
                    }
                    else if (x.IsLocal)
                    {
                        return x.CompareTo(y) > 0;
                    }
                    else
                    {
                        return x.CompareTo(y) < 0;
                    }
                }

                return false;
            }

            public int GetHashCode(TRecordData obj)
            {
                return (obj.Name.GetHashCode() ^ obj.IsLocal.GetHashCode());
            }

            #endregion
        }
    }


    /// <summary>
    /// Fixes the record type to BasicHighscore and uses the default 200/200 caps.
    /// </summary>
    public class BasicHighscoresTable<TTableId> : HighscoresTable<TTableId, BasicHighscore>
        where TTableId : IEquatable<TTableId>
    {
        public BasicHighscoresTable()
            : base()
        {
        }
    }
}
