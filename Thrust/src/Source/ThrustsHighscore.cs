using System;
using Ixrero;

namespace Thrust.Source
{
    /// <summary>
    /// A time trial's score: the time in seconds, lower is better, then older is better
    /// </summary>
    public class ThrustsHighscore : Highscore, IComparable<ThrustsHighscore>
    {
        public ThrustsHighscore()
        {
        }

        public ThrustsHighscore(float time)
        {
            Score = time;
        }

        public float Score { get; set; }

        /// <summary>
        /// An ascending sort puts the larger Score first, and on an equal Score the larger When
        /// first. other must not be null.
        /// </summary>
        public int CompareTo(ThrustsHighscore other)
        {
            if (Score != other.Score)
                return other.Score.CompareTo(Score);

            return other.When.CompareTo(When);
        }
    }
}
