// Stand-in for SwfSharp and SwfSharp.XNA (a Flash renderer), which can't be had here. It reads the SWF file's
// header (FWS, or CWS compressed with zlib) for its frame rate and frame count, plays its frames at that rate
// and puts the current frame into the screen's list; nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Microsoft.Xna.Framework;

namespace SwfSharp
{
    public interface IRenderer
    {
        void DrawFrame(string movie, int frame, int frameCount);
    }

    public class SwfFrame
    {
    }

    public class SwfDefinition
    {
        internal SwfDefinition(string name, float frameRate, int frameCount)
        {
            Name = name;
            FrameRate = frameRate;
            Frames = new List<SwfFrame>();
            for (int i = 0; i < frameCount; ++i)
                Frames.Add(new SwfFrame());
        }

        public string Name { get; private set; }
        public float FrameRate { get; private set; }
        public List<SwfFrame> Frames { get; private set; }
    }

    public interface IRoot
    {
        SwfDefinition Definition { get; }
        int CurrentFrame { get; }
        bool IsPlaying { get; set; }
        void Update(float seconds);
        void Draw();
    }

    internal class Root : IRoot
    {
        private IRenderer m_renderer;
        private float m_time;

        internal Root(SwfDefinition definition, IRenderer renderer)
        {
            Definition = definition;
            m_renderer = renderer;
            IsPlaying = true;
        }

        public SwfDefinition Definition { get; private set; }
        public int CurrentFrame { get; private set; }
        public bool IsPlaying { get; set; }

        public void Update(float seconds)
        {
            if (!IsPlaying)
                return;
            m_time += seconds;
            float frameTime = 1f / Math.Max(Definition.FrameRate, 1f);
            while (m_time >= frameTime && CurrentFrame < Definition.Frames.Count - 1)
            {
                m_time -= frameTime;
                ++CurrentFrame;
            }
            if (CurrentFrame >= Definition.Frames.Count - 1)
                IsPlaying = false;
        }

        public void Draw()
        {
            m_renderer.DrawFrame(Definition.Name, CurrentFrame, Definition.Frames.Count);
        }
    }

    public class SwfTemplate
    {
        private SwfDefinition m_definition;

        private SwfTemplate(SwfDefinition definition) { m_definition = definition; }

        public static SwfTemplate LoadSwf(string path)
        {
            path = Path.Combine(AppContext.BaseDirectory, path.Replace('\\', '/'));
            using (BinaryReader file = new BinaryReader(File.OpenRead(path)))
            {
                byte[] signature = file.ReadBytes(3);
                file.ReadByte();    // version
                file.ReadUInt32();  // length
                Stream body = file.BaseStream;
                if (signature[0] == 'C' && signature[1] == 'W' && signature[2] == 'S')
                    body = new ZLibStream(body, CompressionMode.Decompress);
                else if (signature[0] != 'F' || signature[1] != 'W' || signature[2] != 'S')
                    throw new InvalidDataException(path + " is not a SWF file.");

                BinaryReader reader = new BinaryReader(body);
                int bits = reader.ReadByte() >> 3;
                int rectBytes = (5 + 4 * bits + 7) / 8;
                reader.ReadBytes(rectBytes - 1);
                float frameRate = reader.ReadByte() / 256f;
                frameRate += reader.ReadByte();
                int frameCount = reader.ReadUInt16();
                return new SwfTemplate(new SwfDefinition(Path.GetFileNameWithoutExtension(path), frameRate, frameCount));
            }
        }

        public IRoot Create(IRenderer renderer)
        {
            return new Root(m_definition, renderer);
        }
    }
}

namespace SwfSharp.XNA
{
    public class Renderer : IRenderer
    {
        private Game m_game;

        public Renderer(Game game) { m_game = game; }

        public void DrawFrame(string movie, int frame, int frameCount)
        {
            m_game.GraphicsDevice.Record("swf " + movie + " frame " + (frame + 1) + "/" + frameCount);
        }
    }
}
