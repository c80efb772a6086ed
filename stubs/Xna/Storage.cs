// Stand-in for XNA Game Studio 3.1's Microsoft.Xna.Framework.Storage, which can't be had here. A container
// is a folder on this machine: <root>/<title>/AllPlayers or Player1..4, where the root is the folder that
// the XNA_STORAGE_ROOT environment variable names, else the user's local application data folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        private PlayerIndex? m_player;

        internal StorageDevice(PlayerIndex? player) { m_player = player; }

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames");
            string path = Path.Combine(root, titleName, m_player.HasValue ? "Player" + ((int)m_player.Value + 1) : "AllPlayers");
            Directory.CreateDirectory(path);
            return new StorageContainer(this, titleName, path);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(StorageDevice device, string titleName, string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }
        public void Dispose() { }
    }
}
