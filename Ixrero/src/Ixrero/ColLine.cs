using Microsoft.Xna.Framework;

namespace Ixrero
{
    /// <summary>
    /// A line between two points, for collision tests
    /// </summary>
    public class ColLine
    {
        public Vector3 pos1;
        public Vector3 pos2;

        /// <summary>
        /// Keeps both ends as given; they are not checked to differ.
        /// </summary>
        public ColLine(Vector3 pos1, Vector3 pos2)
        {
            this.pos1 = pos1;
            this.pos2 = pos2;
        }
    }
}
