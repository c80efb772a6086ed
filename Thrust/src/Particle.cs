/*
 * Builds one particle system for each top-level element of Particles.xml under the content root.
 * Each system is keyed by the settings name it reports and paired with the burst size and speed
 * read from that element. Definitions whose settings fail to load are left out. Callers fetch an
 * emitter by name and call SetPos to spawn a burst. Update and Draw then advance and render every
 * system each frame, so particles live on after the call that spawned them.
 */
using System.Collections.Generic;
using System.IO;
using Fenvetia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MParticle;

namespace Thrust
{
    /// <summary>
    /// The game's particle effects: one particle system per definition in Content/Particles.xml
    /// </summary>
    public class Particle
    {
        private const string PARTICLE_FILE = "Particles.xml";

        private Dictionary<string, Emitter> m_emitters = new Dictionary<string, Emitter>();

        /// <summary>
        /// Gives off a burst of its definition's particles where it is put
        /// </summary>
        public class Emitter
        {
            private ParticleSystem m_system;
            private int m_burst;
            private float m_speed;
            private Ixrero.Random m_random = new Ixrero.Random();

            public Emitter(ParticleSystem system, int burst, float speed)
            {
                m_system = system;
                m_burst = burst;
                m_speed = speed;
            }

            public ParticleSystem System { get { return m_system; } }

            /// <summary>
            /// Nothing is stored here: each call only adds one fresh burst at that point.
            /// </summary>
            public void SetPos(Vector3 position)
            {
                for (int i = 0; i < m_burst; ++i)
                {
                    // All m_burst particles start at the same position, each with its own random
                    // speed factor and angle from NextFloat, so a burst spreads in differing
                    // directions.
                    m_system.AddParticle(position, ParticleSystem.FromPolar(m_speed * m_random.NextFloat(0.5f, 1.0f), m_random.NextFloat(0, MathHelper.TwoPi), 0));
                }
            }
        }

        public Particle(ContentManager content, GraphicsDevice device)
        {
            XmlNode particles = XmlNode.Load(Path.Combine(content.RootDirectory, PARTICLE_FILE));

            foreach (XmlNode definition in particles.elements)
            {
                ParticleSystem system = new ParticleSystem(content, definition.name, device, "Textures");
                // A definition whose settings don't load gets no emitter, so AddEmitter finds
                // nothing under its name.
                if (system.LoadSettings(definition))
                {
                    // The camera is set once, at construction, from DrawUtils' current View and
                    // Projection.
                    system.SetCamera(DrawUtils.View, DrawUtils.Projection);
                    // Keyed by settingsName, not the element name. A later definition with the
                    // same settings name replaces the earlier emitter, and the earlier system is
                    // then no longer updated or drawn.
                    m_emitters[system.settingsName] = new Emitter(system, definition.av("burst").ToInt(), definition.av("speed").ToFloat());
                }
            }
        }

        /// <summary>
        /// Returns the one shared emitter for that name rather than a new one. An unknown name
        /// throws KeyNotFoundException.
        /// </summary>
        public Emitter AddEmitter(string name)
        {
            return m_emitters[name];
        }

        public void Update(GameTime gameTime)
        {
            foreach (Emitter emitter in m_emitters.Values)
            {
                emitter.System.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime)
        {
            foreach (Emitter emitter in m_emitters.Values)
            {
                emitter.System.Draw(gameTime);
            }
        }
    }
}
