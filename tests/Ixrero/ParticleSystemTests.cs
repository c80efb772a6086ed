using System;
using System.IO;
using Fenvetia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MParticle;
using Xunit;

namespace Tests.Ixrero
{
    public class ParticleSystemTests
    {
        /// <summary>
        /// A complete particle node; the second test removes its life element.
        /// </summary>
        public const string Spark =
            "<particle name=\"spark\"><texture name=\"spark\"/><life>30</life><gravity>0 -2 0</gravity>" +
            "<color startMin=\"31 31 31 31\" startMax=\"31 31 31 31\" endMin=\"0 0 0 0\" endMax=\"0 0 0 0\"/>" +
            "<spin startMin=\"0\" startMax=\"1\" endMin=\"0\" endMax=\"2\"/>" +
            "<size startMin=\"4\" startMax=\"8\" endMin=\"1\" endMax=\"2\"/>" +
            "<SourceBlend>SourceAlpha</SourceBlend><DestinationBlend>One</DestinationBlend></particle>";

        private static XmlNode Node(string folder, string xml)
        {
            // Each call gets a fresh file name, so nodes never overwrite each other.
            string file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, xml);
            return XmlNode.Load(file);
        }

        private static GameTime Frame(double seconds)
        {
            // The same elapsed time is given as both game time and real time.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds), TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void LoadsSettingsThenAddsUpdatesAndDrawsParticles()
        {
            string folder = TestEnvironment.NewFolder();
            // An empty effect file is placed in the folder the ContentManager reads from.
            File.WriteAllText(Path.Combine(folder, "ParticleEffect.fx"), "");
            var device = new GraphicsDevice();
            var system = new ParticleSystem(new ContentManager(null, folder), "none", device, "Particles");

            Assert.True(system.LoadSettings(Node(folder, Spark)));
            Assert.Equal("spark", system.settingsName);
            // A life of 30 becomes 500 ms, that is 30 sixtieths of a second.
            Assert.Equal(TimeSpan.FromMilliseconds(500), system.settings.Duration);
            Assert.Equal(new Vector3(0, -2, 0), system.settings.Gravity);
            Assert.Equal(Blend.One, system.settings.DestinationBlend);

            for (int i = 0; i < 3; ++i)
                system.AddParticle(Vector3.Zero, ParticleSystem.FromPolar(1, i, 0));
            // One frame at 60 per second, well inside the half-second life.
            system.Update(Frame(1 / 60.0));
            system.Draw(Frame(1 / 60.0));
            Assert.Contains("particles 3", device.DrawnThisFrame);

            device.DrawnThisFrame.Clear();
            // A one-second frame passes the 500 ms duration, so the three particles are no longer
            // drawn.
            system.Update(Frame(1));
            system.Draw(Frame(1));
            Assert.DoesNotContain("particles 3", device.DrawnThisFrame);
        }

        [Fact]
        public void AFileThatLacksAnElementKeepsTheOldSettings()
        {
            string folder = TestEnvironment.NewFolder();
            File.WriteAllText(Path.Combine(folder, "ParticleEffect.fx"), "");
            var system = new ParticleSystem(new ContentManager(null, folder), "none", new GraphicsDevice(), "Particles");
            Assert.True(system.LoadSettings(Node(folder, Spark)));
            ParticleSettings loaded = system.settings;

            Assert.False(system.LoadSettings(Node(folder, Spark.Replace("<life>30</life>", ""))));
            // The failed load keeps the same settings object rather than a partial copy.
            Assert.Same(loaded, system.settings);
            // A failed load does not leave error printing switched on.
            Assert.False(XmlNode.ErrorOut);
        }

        [Fact]
        public void FromPolarGivesTheSpeedAlongTheAngle()
        {
            Vector3 v = ParticleSystem.FromPolar(2, MathHelper.PiOver2, 0);
            Assert.Equal(0, v.X, 4);
            Assert.Equal(2, v.Y, 4);
            Assert.Equal(0, v.Z, 4);

            // raised a third of a half turn out of the plane: the speed splits between the plane and Z
            v = ParticleSystem.FromPolar(2, 0, (float)Math.PI / 3);
            // 2·cos(π/3) = 1 and 2·sin(π/3) = √3, both checked to four decimals.
            Assert.Equal(1, v.X, 4);
            Assert.Equal(0, v.Y, 4);
            Assert.Equal(Math.Sqrt(3), v.Z, 4);
        }
    }
}
