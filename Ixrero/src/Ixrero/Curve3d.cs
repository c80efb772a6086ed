using System;
using Microsoft.Xna.Framework;

namespace Ixrero
{
    /// <summary>
    /// A smooth curve through its points in order (Catmull-Rom)
    /// </summary>
    public class Curve3d
    {
        private Vector3[] m_points;

        public Curve3d(params Vector3[] points)
        {
            m_points = points;
        }

        /// <summary>
        /// The position on the curve, t from 0 (the first point) to 1 (the last point)
        /// </summary>
        public Vector3 GetPosition(float t)
        {
            if (m_points.Length == 1)
                return m_points[0];

            // With 5 points and t = 0.6: at = 2.4, segment i = 2, s = 0.4.
            float segments = m_points.Length - 1;
            float at = MathHelper.Clamp(t, 0, 1) * segments;
            // Keeps t = 1 on the last segment with s = 1 rather than past the end.
            int i = Math.Min((int)at, m_points.Length - 2);
            float s = at - i;

            // At either end the end point stands in for the missing outer neighbour; an empty
            // array throws.
            Vector3 p0 = m_points[Math.Max(i - 1, 0)];
            Vector3 p1 = m_points[i];
            Vector3 p2 = m_points[i + 1];
            Vector3 p3 = m_points[Math.Min(i + 2, m_points.Length - 1)];

            float s2 = s * s;
            float s3 = s2 * s;
            return 0.5f * ((2 * p1) + (p2 - p0) * s + (2 * p0 - 5 * p1 + 4 * p2 - p3) * s2 + (3 * p1 - p0 - 3 * p2 + p3) * s3);
        }
    }
}
