// Stand-in for XNA Game Studio 3.1's Game, GameTime, GraphicsDeviceManager and the Xbox's
// Thread.SetProcessorAffinity, which can't be had here. Run() plays the game one fixed 1/60 s frame at a
// time, reading what is pressed from standard input a line at a time and printing what the last frame
// drew after each line (shared/STANDINS.md describes the protocol).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public GameTime()
        {
        }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime;
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; internal set; }
        public TimeSpan TotalGameTime { get; internal set; }
        public TimeSpan ElapsedRealTime { get; internal set; }
        public TimeSpan TotalRealTime { get; internal set; }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            // The manager registers itself only under its own type and creates no device, because
            // Game makes one. XNA's manager creates the device and registers itself as
            // IGraphicsDeviceService and IGraphicsDeviceManager.
            game.Services.AddService(typeof(GraphicsDeviceManager), this);
        }
    }

    public class GameServiceContainer : IServiceProvider
    {
        private Dictionary<Type, object> m_services = new Dictionary<Type, object>();
        /// <summary>
        /// A second add for the same type replaces the first one here, whereas XNA's container
        /// throws ArgumentException for a type already added.
        /// </summary>
        public void AddService(Type type, object provider) { m_services[type] = provider; }
        public object GetService(Type type) { object o; return m_services.TryGetValue(type, out o) ? o : null; }
    }

    public class Game : IDisposable
    {
        private static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        private const int IdleFramesAfterLine = 15;

        private GameTime m_time = new GameTime();
        private bool m_exiting;
        private int m_frame;

        public Game()
        {
            Services = new GameServiceContainer();
            GraphicsDevice = new GraphicsDevice();
            Services.AddService(typeof(GraphicsDevice), GraphicsDevice);
            Content = new ContentManager(Services);
        }

        static Game()
        {
            Input = Console.In;
            Output = Console.Out;
        }

        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>Where Run reads what is pressed and where it prints the screen (standard input and output).</summary>
        public static TextReader Input { get; set; }
        public static TextWriter Output { get; set; }

        public void Run()
        {
            m_exiting = false;
            Initialize();
            string line;
            while (!m_exiting && (line = Input.ReadLine()) != null)
            {
                if (Guide.TakeTypedText(line))
                {
                    RunFrames(IdleFramesAfterLine);
                }
                else if (!RunLine(line.Trim()))
                {
                    continue;
                }
                PrintScreen();
            }
            UnloadContent();
        }

        public void Exit()
        {
            m_exiting = true;
        }

        private bool RunLine(string line)
        {
            if (line.Length == 0 || line.StartsWith("#"))
                return false;

            int frames = 1;
            InputState.Release();
            foreach (string token in line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int n;
                if (int.TryParse(token, out n))
                    frames = n;
                else if (!InputState.Press(token))
                    Output.WriteLine("unknown input: " + token);
            }
            RunFrames(frames);
            InputState.Release();
            RunFrames(IdleFramesAfterLine);
            return true;
        }

        private void RunFrames(int count)
        {
            for (int i = 0; i < count && !m_exiting; ++i)
            {
                // Real time advances by the same fixed 1/60 s step as game time, whereas XNA
                // measures real time from the clock.
                m_time = new GameTime(m_time.TotalRealTime + Step, Step, m_time.TotalGameTime + Step, Step);
                Update(m_time);
                if (m_exiting)
                    break;
                GraphicsDevice.DrawnThisFrame.Clear();
                Draw(m_time);
                ++m_frame;
            }
        }

        private void PrintScreen()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("== frame " + m_frame + " ==");
            List<string> drawn = GraphicsDevice.DrawnThisFrame;
            for (int i = 0; i < drawn.Count; )
            {
                int repeat = 1;
                while (i + repeat < drawn.Count && drawn[i + repeat] == drawn[i])
                    ++repeat;
                sb.AppendLine(repeat > 1 ? drawn[i] + " x" + repeat : drawn[i]);
                i += repeat;
            }
            for (int pad = 0; pad < 4; ++pad)
            {
                if (InputState.Vibration[pad, 0] != 0 || InputState.Vibration[pad, 1] != 0)
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "rumble Pad{0} {1:0.##},{2:0.##}", pad + 1, InputState.Vibration[pad, 0], InputState.Vibration[pad, 1]));
            }
            Array.Clear(InputState.Vibration, 0, InputState.Vibration.Length);
            Output.Write(sb.ToString());
            Output.Flush();
        }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Dispose does nothing here, whereas XNA's Dispose disposes the game's components and
        /// graphics.
        /// </summary>
        public void Dispose() { }
    }
}

namespace System.Threading
{
    /// <summary>Stand-in for the Xbox's Thread.SetProcessorAffinity: there is no hardware thread to pin to here.</summary>
    public static class XboxThreadExtensions
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
