using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Thrust;
using Thrust.Source;
using Xunit;

// the stand-ins' devices, guide and sessions are process-wide, as on a console
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Points the storage stand-in at a temporary folder, and makes the one game (an IxreroGame) that
    /// the library's file containers and the game's screens need; Play starts it with typed input.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// A new folder for each run, so files saved by earlier runs never reach these tests.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "thrust-tests-" + Guid.NewGuid().ToString("N"));
        private static Game1 s_game;

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            // Set in the static constructor, so storage is redirected before the game is first
            // created through Game.
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Path.Combine(Root, "storage"));
            // Relative content paths then resolve from the test output folder.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
        }

        public static Game1 Game
        {
            get
            {
                // Creates the single game once, even if Game is reached from several threads.
                lock (Root)
                {
                    return s_game ?? (s_game = new Game1());
                }
            }
        }

        public static string NewFolder()
        {
            string path = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Starts the game, lets the logo play, types the lines and returns what it printed.</summary>
        public static string Play(params string[] lines)
        {
            return Start(new[] { "30" }.Concat(lines).ToArray());
        }

        /// <summary>Starts the game, types the lines and returns what it printed.</summary>
        public static string Start(params string[] lines)
        {
            Game1 game = Game;
            TextReader oldInput = Microsoft.Xna.Framework.Game.Input;
            TextWriter oldOutput = Microsoft.Xna.Framework.Game.Output;
            var output = new StringWriter();
            // The trailing newline lets the last line be read as a complete line.
            Microsoft.Xna.Framework.Game.Input = new StringReader(string.Join("\n", lines) + "\n");
            Microsoft.Xna.Framework.Game.Output = output;
            try
            {
                game.Run();
            }
            finally
            {
                // Restored even when Run throws, so later runs don't read this input or write into
                // this output.
                Microsoft.Xna.Framework.Game.Input = oldInput;
                Microsoft.Xna.Framework.Game.Output = oldOutput;
            }
            return output.ToString();
        }

        /// <summary>A pad's saved settings: it flies in the control mode given and, for pad 1, has turned the controls hint off.</summary>
        public static void PadFlies(PlayerIndex pad, GameWork.OptionsData.ControlModeType mode)
        {
            Assert.NotNull(Game);
            GameWork.Instance.LoadPlayerData(pad);
            GameWork.Instance.PlayerData.ControlMode = mode;
            if (pad == PlayerIndex.One)
                GameWork.Instance.PlayerData.DisableHint("Textures\\hint_controls");
            GameWork.Instance.PlayerData.Save();
        }

        /// <summary>The screens printed, one after each line typed.</summary>
        public static string[] Screens(string output)
        {
            // Empty pieces, such as one before a leading marker, are dropped so that index i is
            // the frame printed after the line typed at i.
            return output.Split(new[] { "== frame " }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
