// Stand-in for XNA Game Studio 3.1's ContentManager, which can't be had here. It finds an asset's file under
// RootDirectory (relative to the program's own folder) whatever its extension, ignoring case, with \ as a
// folder separator: textures read their size from the PNG, fonts theirs from the .spritefont descriptor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
    }

    public class ContentManager
    {
        private Dictionary<string, object> m_loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            object asset;
            if (m_loaded.TryGetValue(assetName, out asset))
                return (T)asset;

            string file = Find(assetName);
            if (file == null)
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");

            // Effects are made here without reading the file, so their parameters and techniques
            // are empty lookups, and a model holds one mesh; XNA's ContentManager builds each of
            // them from the compiled asset data.
            if (typeof(T) == typeof(Texture2D))
                asset = ReadPng(file);
            else if (typeof(T) == typeof(SpriteFont))
                asset = ReadFont(file);
            else if (typeof(T) == typeof(Effect))
                asset = new Effect();
            else if (typeof(T) == typeof(Model))
                asset = new Model(ServiceProvider == null ? null : ServiceProvider.GetService(typeof(GraphicsDevice)) as GraphicsDevice, assetName);
            else
                throw new ContentLoadException("Error loading \"" + assetName + "\". Cannot find ContentTypeReader for " + typeof(T).Name + ".");

            GraphicsResource resource = asset as GraphicsResource;
            if (resource != null)
                resource.Name = assetName;
            m_loaded[assetName] = asset;
            return (T)asset;
        }


        private string Find(string assetName)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, RootDirectory.Replace('\\', '/'));
            string[] parts = assetName.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1; ++i)
            {
                if (!Directory.Exists(dir))
                    return null;
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null)
                    return null;
            }
            if (parts.Length == 0 || !Directory.Exists(dir))
                return null;
            string last = parts[parts.Length - 1];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(
                f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(Path.GetFileName(f), last, StringComparison.OrdinalIgnoreCase));
        }

        private static Texture2D ReadPng(string file)
        {
            byte[] header = new byte[24];
            using (FileStream s = File.OpenRead(file))
            {
                if (s.Read(header, 0, 24) < 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
                    throw new ContentLoadException("Error loading \"" + file + "\". Not a PNG file.");
            }
            // The texture gets a null device and keeps only the width and height from the PNG
            // header, whereas XNA's loader creates it on the game's graphics device with its
            // pixels.
            return new Texture2D(null, ReadBigEndian(header, 16), ReadBigEndian(header, 20));
        }

        private static int ReadBigEndian(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        private static SpriteFont ReadFont(string file)
        {
            Match size = Regex.Match(File.ReadAllText(file), @"<Size>\s*([0-9.]+)\s*</Size>", RegexOptions.IgnoreCase);
            if (!size.Success)
                throw new ContentLoadException("Error loading \"" + file + "\". No <Size> in the font descriptor.");
            return new SpriteFont(float.Parse(size.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
