/*
 * Draws outlines as line segments between a list of 2D points, each segment a stretched and
 * rotated 1x1 white texture drawn through a SpriteBatch. The base class holds the points, colour,
 * offset and depth. Subclasses fill the points as a circle, a single line, a closed rectangle or
 * samples of a 3D curve projected onto X and Y. Render joins consecutive points in list order, so
 * a closed shape must repeat its first point at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Ixrero.Shapes
{
    public class PrimitiveOutlineShape
    {
        Texture2D pixel;
        /// <summary>
        /// Boxed Vector2 points in drawing order; Render casts each one back.
        /// </summary>
        System.Collections.ArrayList vectors;

        public Color Colour;
        public Vector2 Position;
        public float Depth;

        public int CountVectors { get { return vectors.Count; } }
        GraphicsDevice device;

		/// <summary>
		/// Builds a closed circle; passing 0, 0 yields two points at the origin (see CreateCircle).
		/// </summary>
		protected PrimitiveOutlineShape(GraphicsDevice graphicsDevice, float radius, int sides)
        {
			device = graphicsDevice;

			// A single white pixel, tinted by Colour when drawn and stretched into each segment.
			pixel = new Texture2D(graphicsDevice, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            pixel.SetData(new[] { Color.White });
            Colour = Color.White;
            Position = new Vector2(0, 0);
            Depth = 0;
            vectors = new System.Collections.ArrayList();

            CreateCircle(radius, sides);
        }

		protected PrimitiveOutlineShape(GraphicsDevice graphicsDevice, Vector2 point1, Vector2 point2)
		{
			device = graphicsDevice;

			pixel = new Texture2D(graphicsDevice, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            pixel.SetData(new[] { Color.White });
            Colour = Color.White;
            Position = new Vector2(0, 0);
            Depth = 0;
			vectors = new System.Collections.ArrayList();

            AddVector(point1);
            AddVector(point2);
        }

        protected PrimitiveOutlineShape(GraphicsDevice graphicsDevice)
        {
			device = graphicsDevice;

			pixel = new Texture2D(graphicsDevice, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            pixel.SetData(new[] { Color.White });
            Colour = Color.White;
            Position = new Vector2(0, 0);
            Depth = 0;
			vectors = new System.Collections.ArrayList();
        }

		~PrimitiveOutlineShape()
		{
		}

        public void AddVector(Vector2 vector)
        {
            vectors.Add(vector);
        }

        public void InsertVector(int index, Vector2 vector)
        {
            vectors.Insert(index, vector);
        }

        /// <summary>
        /// Removes only the first point equal to the given one.
        /// </summary>
        public void RemoveVector(Vector2 vector)
        {
            vectors.Remove(vector);
        }

        public void RemoveVector(int index)
        {
            vectors.RemoveAt(index);
        }

        public void ClearVectors()
        {
            vectors.Clear();
        }

        /// <summary>
        /// With a null spriteBatch, a temporary one is created on the device and disposed before
        /// returning. Fewer than two points draws nothing.
        /// </summary>
        public void Render(SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
			bool isLocal = spriteBatch == null;
			if (spriteBatch == null)
				spriteBatch = new SpriteBatch(device);

            if (vectors.Count < 2)
            {
                if (isLocal)
                    spriteBatch.Dispose();
                return;
            }

            // Each segment starts at Position + p1. It is rotated by the angle from p1 to p2 about
            // the pixel's top-left corner and stretched to the segment length in X, giving a line
            // one pixel thick. Example: p1 (0,0) and p2 (3,4) give length 5 and an angle of about
            // 0.927 radians.
            for (int index = 1; index < vectors.Count; ++index)
            {
                Vector2 p1 = (Vector2)vectors[index - 1];
                Vector2 p2 = (Vector2)vectors[index];

                float distance = Vector2.Distance(p1, p2);
                float angle = (float)(Math.Atan2((p2.Y - p1.Y), (p2.X - p1.X)));

                // Each segment gets its own Begin and End, using the caller's blend mode.
                spriteBatch.Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None);

                spriteBatch.Draw(pixel,
                    Position + p1,
                    default(System.Nullable<Rectangle>),
                    Colour,
                    angle,
                    Vector2.Zero,
                    new Vector2(distance, 1),
                    SpriteEffects.None,
                    Depth
                );

                spriteBatch.End();
            }

			if (isLocal )
				spriteBatch.Dispose();
        }

        /// <summary>
        /// Replaces all points with points spaced 2π/sides apart, then repeats the point at angle
        /// zero to close the loop. Example: radius 1 and sides 4 give (1,0), (0,1), (-1,0), (0,-1),
        /// (1,0), which is five points and four segments. With sides 0 the step is infinite, so
        /// only (radius, 0) is added, twice.
        /// </summary>
        public void CreateCircle(float radius, int sides)
        {
            vectors.Clear();

            float max = 2f * (float)Math.PI;
            float step = max / sides;

            for (float theta = 0; theta < max; theta += step)
            {
                vectors.Add(new Vector2(
                    radius * (float)(Math.Cos(theta)),
                    radius * (float)(Math.Sin(theta))
                ));
            }

            vectors.Add(new Vector2(
                radius * (float)(Math.Cos(0)),
                radius * (float)(Math.Sin(0))
            ));
        }
    }

    /// <summary>
    /// Keeps the radius and side count so changing either rebuilds the points, which discards any
    /// points added by hand.
    /// </summary>
    public class OutlineCircle : PrimitiveOutlineShape
    {
        private float m_radius;
        private int m_sides;

        public OutlineCircle(GraphicsDevice graphicsDevice)
            : base(graphicsDevice, 0, 0)
        {
            m_radius = 0;
            m_sides = 0;
        }

        public OutlineCircle(GraphicsDevice graphicsDevice, float radius, int sides)
            : base(graphicsDevice, radius, sides)
        {
            m_radius = radius;
            m_sides = sides;
        }

        public float Radius
        {
            get
            {
                return m_radius;
            }
            set
            {
                m_radius = value;
                CreateCircle(m_radius, m_sides);
            }
        }

        public int Sides
        {
            get
            {
                return m_sides;
            }
            set
            {
                m_sides = value;
                CreateCircle(m_radius, m_sides);
            }
        }
    }

    /// <summary>
    /// Two points, one segment.
    /// </summary>
    public class SimpleLine : PrimitiveOutlineShape
    {
		public SimpleLine( GraphicsDevice graphicsDevice, Vector2 point1, Vector2 point2 )
            : base(graphicsDevice, point1, point2)
        {
        }

        void Set(Vector2 point1, Vector2 point2)
        {
            ClearVectors();
            AddVector(point1);
            AddVector(point2);
        }
    }

    /// <summary>
    /// Closes the outline by repeating point1, so four points give four edges. The base circle's
    /// points are cleared first.
    /// </summary>
    public class OutlineRectangle : PrimitiveOutlineShape
    {
		public OutlineRectangle(GraphicsDevice graphicsDevice, Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4 )
            : base(graphicsDevice, 0, 0)
        {
            ClearVectors();
            AddVector(point1);
            AddVector(point2);
            AddVector(point3);
            AddVector(point4);
            AddVector(point1);
        }

        void Set(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4)
        {
            ClearVectors();
            AddVector(point1);
            AddVector(point2);
            AddVector(point3);
            AddVector(point4);
            AddVector(point1);
        }
    }

	/// <summary>
	/// Approximates a 3D curve by sampling it and dropping Z.
	/// </summary>
	public class OutlineCurve3D : PrimitiveOutlineShape
    {
		public OutlineCurve3D(GraphicsDevice graphicsDevice, Curve3d curve, float step)
			: base( graphicsDevice, 0, 0)
        {
            CreateCurve(curve, step);
        }

		public OutlineCurve3D( GraphicsDevice graphicsDevice )
			: base(graphicsDevice, 0, 0)
        {
        }

        /// <summary>
        /// Samples t = 0, step, 2·step and so on while t is below 1, so the point at t = 1 is not
        /// included. For example, step 0.25 gives t = 0, 0.25, 0.5 and 0.75. Earlier points are
        /// cleared first.
        /// </summary>
        public void CreateCurve(Curve3d curve, float step)
        {
            ClearVectors();
            for (float t = 0.0f; t < 1; t += step)
            {
                Vector3 position = curve.GetPosition(t);
                AddVector(new Vector2(position.X, position.Y));
            }
        }
    }
}
