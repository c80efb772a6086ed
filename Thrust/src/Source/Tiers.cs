/*
 * Holds the list of tiers and their levels read from an XML file, shared through a single instance
 * created in the static constructor. The file chosen depends on Guide.IsTrialMode, both at
 * construction and in ReloadTiers. LevelInfo and TierRecord are plain shapes with parameterless
 * constructors and read/write properties, which XmlSerializer needs in order to fill them. The
 * lookup methods walk the tiers and their levels in file order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using static Thrust.Source.GameWork;

namespace Thrust.Source
{
public class Tiers
{
    public const string TIER_XML = ("Content/Tiers.xml");
    public const string TIER_XML_TRIAL = ("Content/TiersTrial.xml");
    static public Tiers instance;

    /// <summary>
    /// One level entry; its fields stay as empty strings and false until the serializer sets the
    /// properties.
    /// </summary>
    public class LevelInfo
    {
        private string name;
        private string fileName;
        private bool singlePlayerOnly;
        private string type;

        public LevelInfo()
        {
            this.name = "";
            this.fileName = "";
            this.singlePlayerOnly = false;
            this.type = "";    
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                this.fileName = value;
            }
        }

        public bool SinglePlayerOnly
        {
            get
            {
                return this.singlePlayerOnly;
            }
            set
            {
                this.singlePlayerOnly = value;
            }
        }


        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

    }


    /// <summary>
    /// One tier: a name, the number of medals required, and its levels, starting from an empty
    /// list.
    /// </summary>
    public class TierRecord
    {
        private string name;
        private int medalsRequired;
        private List<LevelInfo> levels;

        public TierRecord()
        {
            this.name = "";
            this.medalsRequired = 0;
            this.levels = new List<LevelInfo>();
        }

        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }

        public int MedalsRequired
        {
            get
            {
                return medalsRequired;
            }
            set
            {
                this.medalsRequired = value;
            }
        }

        public List<LevelInfo> Levels
        {
            get
            {
                return levels;
            }
            set
            {
                this.levels = value;
            }
        }

    }

    // File level data
    protected List<TierRecord> tiers;

    static Tiers() { instance = new Tiers(); }
    private Tiers()
    {
        // If the file is missing or empty, LoadTierRecords returns without assigning anything, so
        // tiers stays null here.
        LoadTierRecords(ref tiers, Guide.IsTrialMode ? TIER_XML_TRIAL : TIER_XML);
    }

    public List<TierRecord> GetTiers()
    {
        return tiers;
    }

    public static Tiers Instance
    {
        get { return instance; }
    }

    public void ReloadTiers()
    {
        // Replaces the list only when the chosen file exists and has content; otherwise the
        // previous list is kept.
        LoadTierRecords(ref tiers, Guide.IsTrialMode ? TIER_XML_TRIAL : TIER_XML);        
    }

    /// <summary>
    /// The list is passed by ref so the deserialized result replaces the caller's field directly.
    /// </summary>
    public void LoadTierRecords(ref List<TierRecord> list, string filename)
    {
        if (!File.Exists(filename))
            return;

        using (FileStream file = File.Open(filename, FileMode.Open, FileAccess.Read))
        {
            if (file.Length > 0)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<TierRecord>));
                list = (List<TierRecord>)(serializer.Deserialize(file));
            }
        }
    }

    /// <summary>
    /// Returns the zero-based index of the first tier that holds a level with this file name: with
    /// tier A (levels a1, a2) and tier B (level b1), b1 gives 1. An unknown name also gives 0, the
    /// same result as a match in the first tier.
    /// </summary>
    public int GetTierNumber(string levelFilename)
    {
        int index = 0;
        foreach (var tier in tiers)
        {
            foreach (var level in tier.Levels)
            {
                if (level.FileName==levelFilename)
                    return index;
            }
            index++;
        }
        return 0;
    }

    /// <summary>
    /// Only in time-trial mode, returns the file name of the level that follows current within the
    /// same tier; in every other case it returns null.
    /// </summary>
    public string GetNextLevelInTier(string current)
    {
        if (GameWork.Instance.Options.GameMode == OptionsData.GameModeType.GAMEMODE_TIME_TRIAL)
        {
            bool found = false;
            foreach (var tier in tiers)
            {
                foreach (var level in tier.Levels)
                {
                    if (found)
                    {
                        return level.FileName;
                    }
                    if (level.FileName == current)
                        found = true;                
                }
                // Resetting at the end of each tier means the last level of a tier returns null
                // rather than the first level of the next tier.
                found = false;
            }
        }
        return null;
    }

}
}
