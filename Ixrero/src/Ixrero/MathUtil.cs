/*
 * Float helpers: Wrap shifts an out-of-range value by its overshoot to the other end, and Between
 * tests inclusive bounds.
 */
using Microsoft.Xna.Framework;
using Ixrero.Threading;

namespace Ixrero
{
    public class MathUtil
    {
        /// <summary>
        /// For range 0-10, 12 gives 2 and -3 gives 7; only one shift is applied, so 25 gives 15.
        /// </summary>
        public static float Wrap(float value, float minValue, float maxValue)
        {
            if (value > maxValue)
            {
                return minValue + (value - maxValue);
            }
            else if (value < minValue)
            {
                return maxValue - (minValue - value);
            }
            return value;
        }

        public static bool Between(float value, float minValue, float maxValue)
        {
            return (value >= minValue && value <= maxValue);
        }
    }
}
