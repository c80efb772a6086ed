// Stand-in for XNA Game Studio 3.1's Microsoft.Xna.Framework.Graphics, which can't be had here: there is
// no renderer. The device, sprite batches, vertex buffers and effects record what is drawn into the
// frame's list (GraphicsDevice.DrawnThisFrame), which Game.Run prints after each line of input.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color }
    public enum TextureUsage { None }
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum BlendFunction { Add }
    public enum CompareFunction { Greater }
    public enum PrimitiveType { PointList, LineList, LineStrip, TriangleList, TriangleStrip }
    [Flags] public enum BufferUsage { None = 0, WriteOnly = 1, Points = 2 }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Color, TextureCoordinate, PointSize, Normal }

    public struct Viewport
    {
        public int Width, Height;
    }

    public class RenderState
    {
        public bool PointSpriteEnable { get; set; }
        public float PointSizeMax { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public BlendFunction AlphaBlendOperation { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public bool AlphaTestEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
    }

    public class VertexStream
    {
        public void SetSource(VertexBuffer buffer, int offsetInBytes, int stride) { }
    }

    public class VertexStreamCollection
    {
        private VertexStream[] m_streams = { new VertexStream() };
        public VertexStream this[int index] { get { return m_streams[index]; } }
    }

    public class GraphicsDevice
    {
        public GraphicsDevice()
        {
            // The viewport is fixed at 1280 by 720, whereas XNA's viewport follows the back buffer
            // size.
            Viewport = new Viewport { Width = 1280, Height = 720 };
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
            DrawnThisFrame = new List<string>();
        }

        /// <summary>What has been drawn since the frame began, a line each.</summary>
        public List<string> DrawnThisFrame { get; private set; }

        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }
        public VertexStreamCollection Vertices { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        public void Clear(Color color) { }
        public void Present() { }

        public void DrawPrimitives(PrimitiveType type, int startVertex, int primitiveCount)
        {
            Record(type == PrimitiveType.PointList ? "particles " + primitiveCount : type + " " + primitiveCount);
        }

        internal void Record(string what)
        {
            lock (DrawnThisFrame)
            {
                DrawnThisFrame.Add(what);
            }
        }

        internal static string At(float x, float y)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})", x, y);
        }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public string Name { get; set; }
        public void Dispose() { }
    }

    public abstract class Texture : GraphicsResource
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The constructor ignores the device, level count, usage and format, and accepts the null
        /// device that ContentManager passes; XNA's constructor throws ArgumentNullException for a
        /// null device.
        /// </summary>
        public Texture2D(GraphicsDevice device, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            Width = width;
            Height = height;
        }

        public Texture2D(GraphicsDevice device, int width, int height) : this(device, width, height, 1, TextureUsage.None, SurfaceFormat.Color) { }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public void SetData<T>(T[] data) where T : struct { }

        public override string ToString() { return string.IsNullOrEmpty(Name) ? Width + "x" + Height : Name; }
    }

    public class SpriteFont
    {
        internal SpriteFont(float size)
        {
            // Every character gets the same advance: size 14 gives Round(10.5) = 10, and line
            // spacing Round(17.5) = 18, both rounded to even. XNA measures each glyph from the
            // font instead.
            Advance = (float)Math.Round(size * 0.75f);
            LineSpacing = (int)Math.Round(size * 1.25f);
        }

        private float Advance;
        public int LineSpacing { get; set; }

        public Vector2 MeasureString(string text)
        {
            // Null text measures as empty here, whereas XNA throws ArgumentNullException. With
            // size 14, "ab\ncde" gives (3 × 10, 2 × 18) = (30, 36).
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector2(longest * Advance, lines.Length * LineSpacing);
        }

    }

    public class SpriteBatch : GraphicsResource
    {
        private GraphicsDevice m_device;

        public SpriteBatch(GraphicsDevice device) { m_device = device; }

        /// <summary>
        /// Begin and End keep no state, so a draw outside them or a second Begin goes unnoticed
        /// here, whereas XNA throws InvalidOperationException.
        /// </summary>
        public void Begin() { }
        public void Begin(SpriteBlendMode blendMode) { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void End() { }

        private void DrawTexture(Texture2D texture, float x, float y)
        {
            // Only the texture and the top-left point are recorded, and color, source, rotation,
            // origin, scale and effects are dropped. A sprite drawn with an origin is therefore
            // recorded at its position.
            m_device.Record("texture " + texture + " at " + GraphicsDevice.At(x, y));
        }

        public void Draw(Texture2D texture, Vector2 position, Color color) { DrawTexture(texture, position.X, position.Y); }
        public void Draw(Texture2D texture, Rectangle destination, Color color) { DrawTexture(texture, destination.X, destination.Y); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color) { DrawTexture(texture, position.X, position.Y); }
        public void Draw(Texture2D texture, Rectangle destination, Rectangle? source, Color color) { DrawTexture(texture, destination.X, destination.Y); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float depth) { DrawTexture(texture, position.X, position.Y); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float depth) { DrawTexture(texture, position.X, position.Y); }
        public void Draw(Texture2D texture, Rectangle destination, Rectangle? source, Color color, float rotation, Vector2 origin, SpriteEffects effects, float depth) { DrawTexture(texture, destination.X, destination.Y); }

        private void DrawText(string text, Vector2 position, Color color)
        {
            m_device.Record("text \"" + text + "\" at " + GraphicsDevice.At(position.X, position.Y) + " " + color);
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color) { DrawText(text, position, color); }
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float depth) { DrawText(text, position, color); }
        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float depth) { DrawText(text, position, color); }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat format, VertexElementMethod method, VertexElementUsage usage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = format;
            VertexElementUsage = usage;
        }

        public short Stream;
        public short Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementUsage VertexElementUsage;
    }

    public class VertexDeclaration : GraphicsResource
    {
        public VertexDeclaration(GraphicsDevice device, VertexElement[] elements) { }
    }

    public class VertexBuffer : GraphicsResource
    {
        public VertexBuffer(GraphicsDevice device, int sizeInBytes, BufferUsage usage) { }
        public void SetData<T>(T[] data) where T : struct { }
        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct { }
    }

    public class EffectParameter
    {
        public void SetValue(int value) { }
        public void SetValue(float value) { }
        public void SetValue(Vector2 value) { }
        public void SetValue(Vector3 value) { }
        public void SetValue(Vector4 value) { }
        public void SetValue(Matrix value) { }
        public void SetValue(Texture value) { }
    }

    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> m_parameters = new Dictionary<string, EffectParameter>();

        /// <summary>
        /// An unknown name gets a new parameter that ignores its values, whereas XNA returns null
        /// for a name the effect lacks; techniques below work the same way.
        /// </summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter p;
                if (!m_parameters.TryGetValue(name, out p))
                    m_parameters[name] = p = new EffectParameter();
                return p;
            }
        }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectTechnique
    {
        public EffectTechnique() { Passes = new List<EffectPass> { new EffectPass() }; }
        public List<EffectPass> Passes { get; private set; }
    }

    public class EffectTechniqueCollection
    {
        private Dictionary<string, EffectTechnique> m_techniques = new Dictionary<string, EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique t;
                if (!m_techniques.TryGetValue(name, out t))
                    m_techniques[name] = t = new EffectTechnique();
                return t;
            }
        }
    }

    public class Effect : GraphicsResource
    {
        public Effect()
        {
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            CurrentTechnique = Techniques["Default"];
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public Effect Clone(GraphicsDevice device) { return new Effect { Name = Name }; }
        public void Begin() { }
        public void End() { }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public class BasicEffect : Effect
    {
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public void EnableDefaultLighting() { }
    }

    public class ModelMesh
    {
        private GraphicsDevice m_device;
        private string m_model;

        internal ModelMesh(GraphicsDevice device, string model)
        {
            m_device = device;
            m_model = model;
            Effects = new List<Effect> { new BasicEffect { World = Matrix.Identity } };
        }

        public List<Effect> Effects { get; private set; }

        public void Draw()
        {
            // The model's place is the translation of its first effect's World matrix, and nothing
            // is recorded without a device. XNA draws each mesh part with its own effect.
            Vector3 at = ((BasicEffect)Effects[0]).World.Translation;
            if (m_device != null)
                m_device.Record("model " + m_model + " at " + string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0},{2:0})", at.X, at.Y, at.Z));
        }
    }

    /// <summary>A model is a plain object here: one mesh that records where it is drawn.</summary>
    public class Model
    {
        internal Model(GraphicsDevice device, string name)
        {
            Meshes = new List<ModelMesh> { new ModelMesh(device, name) };
        }

        public List<ModelMesh> Meshes { get; private set; }
    }
}
