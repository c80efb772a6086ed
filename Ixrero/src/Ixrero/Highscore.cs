using System;

namespace Ixrero
{
    /// <summary>
    /// A record of a highscores table: who made it and when
    /// </summary>
    public abstract class Highscore
    {
        public string Name { get; set; }
        public DateTime When { get; set; }

        /// <summary>
        /// Made on this console (not serialized: set when the table is loaded or shared)
        /// </summary>
        [Serialization.DontSerialize]
        public bool IsLocal { get; set; }
    }

    /// <summary>
    /// A plain score: higher is better, then older is better
    /// </summary>
    public class BasicHighscore : Highscore, IComparable<BasicHighscore>
    {
        public BasicHighscore()
        {
        }

        public BasicHighscore(int score)
        {
            Score = score;
        }

        public int Score { get; set; }

        /// <summary>
        /// Greater means better; other must not be null.
        /// </summary>
        public int CompareTo(BasicHighscore other)
        {
            if (Score != other.Score)
                return Score.CompareTo(other.Score);

            // Reversed: an earlier When compares greater, so on equal scores the older record
            // ranks first.
            return other.When.CompareTo(When);
        }
    }
}
