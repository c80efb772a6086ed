using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

#if WINDOWS_PHONE
using Ixrero.Storage;
#else
using Microsoft.Xna.Framework.Storage;
#endif

namespace Ixrero
{
    public abstract class BaseScoreRecord : IComparable
    {
        public abstract int CompareTo(object other);
        public abstract string GetKeyIdentifier();
        public abstract string GetGroupIdentifier();
    }

    public class BasicScoreRecord : BaseScoreRecord
    {
        protected string m_name;
        protected string m_level;
        protected float m_score;

        public BasicScoreRecord()
        {
            m_name = "Default";
            m_score = 0.0f;
            m_level = "None";
        }

        public BasicScoreRecord( string name, float score, string level )
        {
            m_name = name;
            m_score = score;
            m_level = level;
        }

        public string Name
        {
            set { m_name = value; }
            get { return m_name; }
        }

        public float Score
        {
            set { m_score = value; }
            get { return m_score; }
        }

        public string Level
        {
            set { m_level = value; }
            get { return m_level; }
        }

        public override int CompareTo( object other )
        {
            BasicScoreRecord otherRecord = other as BasicScoreRecord;

            if ( m_score < otherRecord.m_score )
                return 1;
            else if ( m_score > otherRecord.m_score )
                return -1;
            else
                return 0;
        }

        public override string GetKeyIdentifier()
        {
            return m_name;
        }

        public override string GetGroupIdentifier()
        {
            return m_level;
        }
    }

    public class ScoreTracker<RecordClass> where RecordClass : BaseScoreRecord
    {
        private string m_remoteFilePath;
        private string m_localFallbackPath;
        private bool m_localOverride = false;
        private ScoreData m_data;
        private int m_maxRecordsPerGroup = 10;

        public ScoreTracker(string remotePath, string localfallback, int maxRecordsPerGroup)
        {
            m_maxRecordsPerGroup = maxRecordsPerGroup;
            m_remoteFilePath = remotePath;
            m_localFallbackPath = localfallback;
        }

        public int SubmitScore(RecordClass newRecord)
        {
            LoadScores();

            ScoreData.ScoreGroup group = null;

            foreach (ScoreData.ScoreGroup g in m_data.m_groups)
            {
                if (newRecord.GetGroupIdentifier() == g.m_groupIdentifier)
                {
                    group = g;
                }
            }

            if (group == null)
            {
                group = new ScoreData.ScoreGroup(newRecord.GetGroupIdentifier());
                m_data.m_groups.Add(group);
            }

            bool recordExists = false;

            // strip out duplicates that don't represent an improvement
            for (int i = 0; i < group.m_records.Count; ++i)
            {
                RecordClass record = group.m_records[i];
                if (newRecord.GetKeyIdentifier() == record.GetKeyIdentifier())
                {
                    recordExists = true;
                    if (newRecord.CompareTo(record) >= 0)
                        //check if the new score is equal or worse than the old one
                        break;
                    else
                    {
                        //otherwise overwrite the old score
                        group.m_records[i] = newRecord;
                        break;
                    }
                }
            }

            //if the key wasn't found, add it
            if (!recordExists)
            {
                group.m_records.Add(newRecord);
            }

            group.m_records.Sort();

            if (group.m_records.Count > m_maxRecordsPerGroup)
                group.m_records.RemoveRange(m_maxRecordsPerGroup, group.m_records.Count - m_maxRecordsPerGroup);

            SaveScores();

            return group.m_records.IndexOf(newRecord);
        }

        public List<RecordClass> GetScores( bool refreshFromServer, string groupIdentifier)
        {
            // get the scores from the server
            if (refreshFromServer || m_data == null)
            {
                LoadScores();
            }

            foreach (ScoreData.ScoreGroup group in m_data.m_groups)
            {
                if (groupIdentifier == group.m_groupIdentifier)
                {
                    return group.m_records;
                }
            }

            return null;
        }

        protected bool SaveScores()
        {
            string path = m_remoteFilePath;
            if ((File.Exists(path) == false) || (m_localOverride == true))
            {
                path = m_localFallbackPath;
                m_localOverride = true;
            }

            XmlWriter writer = XmlWriter.Create(path);
            if (writer != null)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ScoreData));
                serializer.Serialize(writer, m_data);
                writer.Close();

                return true;
            }

            return false;

        }

        protected bool LoadScores()
        {
            string path = m_remoteFilePath;
            if ((File.Exists(path) == false) || (m_localOverride == true))
            {
                path = m_localFallbackPath;
                m_localOverride = true;
            }

            m_data = new ScoreData();
            bool failed = false;

            if (File.Exists(path))
            {
                XmlReader reader = XmlReader.Create(path);
                if (reader != null)
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ScoreData));
                        m_data = serializer.Deserialize(reader) as ScoreData;
                        reader.Close();
                    }
                    catch (Exception)
                    {
                        reader.Close();
                        failed = true;
                    }
                }
                else
                {
                    failed = true;
                }

                if (!failed)
                    return true;

                // If we failed to read the data we have try to create a new save file but first move the old one out of the way
                int saveNum = 0;
                string tempPath;
                do
                {
                    tempPath = path + saveNum;
                    ++saveNum;
                }
                while (File.Exists( tempPath ));

                File.Move(path, tempPath);
            }

            return false;
        }

        [XmlRoot("ScoreRecords")]
        public class ScoreData
        {
            [XmlElement("ScoreGroup")]
            public List<ScoreGroup> m_groups = new List<ScoreGroup>();

            public class ScoreGroup
            {
                [XmlElement("GroupIdentifier")]
                public string m_groupIdentifier;

                [XmlElement("Record")]
                public List<RecordClass> m_records = new List<RecordClass>();

                public ScoreGroup() { }
                public ScoreGroup(string groupId) {
                    m_groupIdentifier = groupId;
                }
            }
        }
    }
}
