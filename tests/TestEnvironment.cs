using System;
using System.IO;
using Ixrero;
using Microsoft.Xna.Framework;
using Xunit;

// the stand-ins' devices, guide and sessions are process-wide, as on a console
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Points the storage stand-in at a temporary folder and makes the one IxreroGame that FileContainer needs.</summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "thrust-tests-" + Guid.NewGuid().ToString("N"));
        private static IxreroGame s_game;

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Path.Combine(Root, "storage"));
        }

        public static IxreroGame Game
        {
            get
            {
                lock (Root)
                {
                    return s_game ?? (s_game = new LibraryGame());
                }
            }
        }

        public static string NewFolder()
        {
            string path = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        private class LibraryGame : IxreroGame
        {
            protected override void HBDraw(GameTime gameTime) { }
            protected override void HBUpdate(GameTime gameTime) { }
        }
    }
}
