/*
 * Checks the outline shapes against the device's per-frame draw log. Segments clears the log,
 * renders a shape and counts its 1x1 texture draws, one per segment. Each shape's point count is
 * compared with that segment count, and the second test samples Curve3d at fixed parameters.
 */
using System.Linq;
using Ixrero;
using Ixrero.Shapes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests.Ixrero
{
    public class ShapesTests
    {
        /// <summary>
        /// Only entries starting with "texture 1x1" are counted, so other draws made by Render
        /// don't add to the count. The log is cleared first so earlier renders don't accumulate.
        /// </summary>
        private static int Segments(GraphicsDevice device, PrimitiveOutlineShape shape)
        {
            device.DrawnThisFrame.Clear();
            shape.Render(null, SpriteBlendMode.AlphaBlend);
            return device.DrawnThisFrame.Count(d => d.StartsWith("texture 1x1"));
        }

        [Fact]
        public void ShapesBuildTheirOutlinesAndRenderOneSegmentPerPairOfPoints()
        {
            var device = new GraphicsDevice();
            var circle = new OutlineCircle(device, 10, 8);
            Assert.Equal(circle.CountVectors - 1, Segments(device, circle));
            // The point count is held to a range rather than one value, but the segments are
            // always one fewer than the points.
            Assert.InRange(circle.CountVectors, 9, 10);

            var line = new SimpleLine(device, new Vector2(0, 0), new Vector2(3, 4));
            line.Position = new Vector2(100, 50);
            Assert.Equal(1, Segments(device, line));
            // The single segment is drawn at the line's Position, (100,50), not at its start point
            // (0,0).
            Assert.Contains("texture 1x1 at (100,50)", device.DrawnThisFrame);

            var rectangle = new OutlineRectangle(device, new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1));
            // Four corners give five points, one more than passed in, and so four segments.
            Assert.Equal(5, rectangle.CountVectors);
            Assert.Equal(4, Segments(device, rectangle));

            var curve = new OutlineCurve3D(device, new Curve3d(new Vector3(0, 0, 0), new Vector3(10, 10, 0), new Vector3(20, 0, 0)), 0.25f);
            // With 0.25 as the last argument the curve yields four points and three segments.
            Assert.Equal(4, curve.CountVectors);
            Assert.Equal(3, Segments(device, curve));

            line.ClearVectors();
            line.AddVector(Vector2.Zero);
            // A single point leaves no pair, so nothing is drawn.
            Assert.Equal(0, Segments(device, line));
        }

        [Fact]
        public void Curve3dRunsThroughItsPointsInOrder()
        {
            var curve = new Curve3d(new Vector3(0, 0, 0), new Vector3(10, 10, 0), new Vector3(20, 0, 5));
            Assert.Equal(new Vector3(0, 0, 0), curve.GetPosition(0));
            // At 0, 0.5 and 1 the curve passes exactly through the given points; in between, X
            // need only lie strictly inside each half.
            Assert.Equal(new Vector3(10, 10, 0), curve.GetPosition(0.5f));
            Assert.Equal(new Vector3(20, 0, 5), curve.GetPosition(1));
            Assert.InRange(curve.GetPosition(0.25f).X, 0.1f, 9.9f);
            Assert.InRange(curve.GetPosition(0.75f).X, 10.1f, 19.9f);
        }
    }
}
