/*
 * Defines two vertex layouts that shaders read byte by byte: one for trail points and one for
 * thrust particles. Each struct's field order has to match the byte offsets in its static
 * VertexElements array and the hand-written SizeInBytes, so a shader finds position, colors and
 * per-vertex scalars at the right place. Constructors fill every color slot, repeating the first
 * color when fewer are given. The particle constructors also set velocity, duration and boost to
 * zero.
 */
using System.Runtime.InteropServices;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Thrust
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps the fields in declaration order with no padding, which
    /// the fixed offsets in VertexElements depend on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPolyTrail
    {
        /// <summary>
        /// A Vector3 takes 12 bytes, so the first Color starts at offset 12, matching the second
        /// VertexElement.
        /// </summary>
        Vector3 vertexPosition;
        /// <summary>
        /// Each Color is a packed 4-byte value, so the three colors sit at offsets 12, 16 and 20
        /// and are read as color usages 0, 1 and 2.
        /// </summary>
        Color vertexColor;
        Color vertexColor2;
        Color vertexColor3;
        /// <summary>
        /// Sent to the shader as texture coordinate 0 at offset 24.
        /// </summary>
        float vertexTime;
        /// <summary>
        /// The value is written by hand, not measured: 12 bytes of position, 3 × 4 bytes of color
        /// and 4 bytes of time give 28, which is 7 × 4. Any change to the fields must update this
        /// value and the offsets.
        /// </summary>
        public static int SizeInBytes { get { return 7 * sizeof(float); } }


        /// <summary>
        /// All three color slots get the same color.
        /// </summary>
        public VertexPolyTrail(Vector3 pos, Color color, float time)
        {
            vertexPosition = pos;
            vertexColor = color;
            vertexColor2 = color;
            vertexColor3 = color;
            vertexTime = time;

        }

        /// <summary>
        /// The third slot repeats the first color, not the second.
        /// </summary>
        public VertexPolyTrail(Vector3 pos, Color color, Color color2, float time)
        {
            vertexPosition = pos;
            vertexColor = color;
            vertexColor2 = color2;
            vertexColor3 = color;
            vertexTime = time;

        }

        public VertexPolyTrail(Vector3 pos, Color color, Color color2, Color color3, float time)
        {
            vertexPosition = pos;
            vertexColor = color;
            vertexColor2 = color2;
            vertexColor3 = color3;
            vertexTime = time;

        }

        public Vector3 Position
        {
            get { return vertexPosition; }
            set { vertexPosition = value; }

        }

        public Color Color
        {
            get { return vertexColor; }
            set { vertexColor = value; }    

        }
        public Color Color2
        {
            get { return vertexColor2; }
            set { vertexColor2 = value; }

        }

        public Color Color3
        {
            get { return vertexColor3; }
            set { vertexColor3 = value; }

        }

        public float Time
        {
            get { return vertexTime; }
            set { vertexTime = value; }

        }



        /// This is a declaration that matters in the consumption of our shaders

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0,0,VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position,0),
            new VertexElement(0,12,VertexElementFormat.Color,VertexElementMethod.Default,VertexElementUsage.Color,0),
            new VertexElement(0,16,VertexElementFormat.Color,VertexElementMethod.Default,VertexElementUsage.Color,1),
            new VertexElement(0,20,VertexElementFormat.Color,VertexElementMethod.Default,VertexElementUsage.Color,2),
            new VertexElement(0,24,VertexElementFormat.Single,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,0),

        };



    }


    /// <summary>
    /// As with the trail vertex, no padding is allowed, because the element offsets below assume
    /// the fields are tightly packed in this order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]

    public struct VertexThrustParticle
    {
        Vector3 vertexPosition;
        /// <summary>
        /// Velocity starts at offset 12 and is exposed as a second position usage (index 1), not as
        /// a separate velocity usage.
        /// </summary>
        Vector3 vertexVel;
        /// <summary>
        /// The colors follow both vectors, at offsets 24, 28 and 32.
        /// </summary>
        Color vertexColor;
        Color vertexColor2;
        Color vertexColor3;
        /// <summary>
        /// Time, duration and boost are read as texture coordinates 0, 1 and 2, at offsets 36, 40
        /// and 44.
        /// </summary>
        float vertexTime;
        float vertexDuration;
        float vertexBoost;
        /// <summary>
        /// 12 bytes of position, 12 of velocity, 3 × 4 bytes of color and 3 × 4 bytes of floats
        /// give 48 bytes, which is 12 × 4.
        /// </summary>
        public static int SizeInBytes { get { return 12 * sizeof(float); } }

        /// <summary>
        /// The fields with no parameter are set to zero, because a C# struct constructor has to
        /// assign every field before it returns.
        /// </summary>
        public VertexThrustParticle(Vector3 pos, Color color, float time)
        {
            vertexPosition = pos;
            vertexColor = color;
            vertexColor2 = color;
            vertexColor3 = color;
            vertexTime = time;
            vertexVel = Vector3.Zero;
            vertexDuration = 0;
            vertexBoost = 0;

        }

        /// <summary>
        /// As in the trail vertex, the third slot falls back to the first color.
        /// </summary>
        public VertexThrustParticle(Vector3 pos, Color color, Color color2, float time)
        {
            vertexPosition = pos;
            vertexColor = color;
            vertexColor2 = color2;
            vertexColor3 = color;
            vertexTime = time;
            vertexVel = Vector3.Zero;
            vertexDuration = 0;
            vertexBoost = 0;

        }

        public VertexThrustParticle(Vector3 pos, Color color, Color color2, Color color3, float time)
        {
            vertexPosition = pos;
            vertexColor = color;
            vertexColor2 = color2;
            vertexColor3 = color3;
            vertexTime = time;
            vertexVel = Vector3.Zero;
            vertexDuration = 0;
            vertexBoost = 0;

        }

        public Vector3 Position
        {
            get { return vertexPosition; }
            set { vertexPosition = value; }

        }


        public Vector3 Vel
        {
            get { return vertexVel; }
            set { vertexVel = value; }

        }

        public Color Color
        {
            get { return vertexColor; }
            set { vertexColor = value; }

        }
        public Color Color2
        {
            get { return vertexColor2; }
            set { vertexColor2 = value; }

        }

        public Color Color3
        {
            get { return vertexColor3; }
            set { vertexColor3 = value; }

        }

        public float Time
        {
            get { return vertexTime; }
            set { vertexTime = value; }

        }

        public float Duration
        {
            get { return vertexDuration; }
            set { vertexDuration = value; }

        }

        public float Boost
        {
            get { return vertexBoost; }
            set { vertexBoost = value; }

        }


        /// This is a declaration that matters in the consumption of our shaders

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0,0,VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position,0),
            new VertexElement(0,12,VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position,1),
            new VertexElement(0,24,VertexElementFormat.Color,VertexElementMethod.Default,VertexElementUsage.Color,0),
            new VertexElement(0,28,VertexElementFormat.Color,VertexElementMethod.Default,VertexElementUsage.Color,1),
            new VertexElement(0,32,VertexElementFormat.Color,VertexElementMethod.Default,VertexElementUsage.Color,2),               
            new VertexElement(0,36,VertexElementFormat.Single,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,0),
            new VertexElement(0,40,VertexElementFormat.Single,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,1),
            new VertexElement(0,44,VertexElementFormat.Single,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,2),

        };



    }






    class VertexTypes
    {
    }
}
