/*
 * Extends System.Random with bool and float draws and with range-scaled doubles and floats.
 */
using System;
using Microsoft.Xna.Framework;
using Ixrero.Threading;

namespace Ixrero
{
    public class Random : System.Random
    {
        public bool NextBool()
        {
            return Next(0, 2) == 1 ? true : false;
        }

        public double NextDouble(double minValue, double maxValue)
        {
            return NextDouble() * (maxValue - minValue) + minValue;
        }

        public float NextFloat()
        {
            return (float)NextDouble();
        }

        /// <summary>
        /// Scales the draw linearly; a draw of 0.5 with 2 and 6 gives 4.
        /// </summary>
        public float NextFloat(float minValue, float maxValue)
        {
            return NextFloat() * (maxValue - minValue) + minValue;
        }
    }
}
