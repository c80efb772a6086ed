using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace MParticle
{
    /// <summary>
    /// With the defaults you get 100 white particles of size 100 that fade over one second, with no
    /// gravity. Each Min/Max pair is a random range, so equal defaults mean no variation.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// <c>TextureName</c>
        /// Texture for the particle system.
        /// </summary>
        public string TextureName;

        /// <summary>
        /// <c>MaxParticles</c>
        /// Maximum number of particles in the system.
        /// </summary>
        public int MaxParticles = 100;

        /// <summary>
        /// <c>Duration</c>
        /// The Duration is how long it takes for the particles
        /// to fade out. Higher values give the particles more
        /// time to spread out.
        /// </summary>
        public TimeSpan Duration = TimeSpan.FromSeconds(1);

        /// <summary>
        /// <c>Gravity</c>
        /// Gravity constant that particles will use.
        /// </summary>
        public Vector3 Gravity = Vector3.Zero;

        /// <summary>
        /// <c>MinStartColor, MaxStartColor</c>
        /// Sets the range of random colors that particles
        /// can be generated with.
        /// </summary>
        public Color MinStartColor = Color.White, MaxStartColor = Color.White;

        /// <summary>
        /// <c>MinEndColor, MaxEndColor</c>
        /// Sets the range of random colors that particles
        /// will end with.
        /// </summary>
        public Color MinEndColor = Color.White, MaxEndColor = Color.White;

        /// <summary>
        /// <c>MinStartSize, MaxStartSize</c>
        /// Inital size that a particle has when it is spawned.
        /// </summary>
        public float MinStartSize = 100, MaxStartSize = 100;

        /// <summary>
        /// <c>MinEndSize, MaxEndSize</c>
        /// Final size that a particle has when it is done.
        /// </summary>
        public float MinEndSize = 100, MaxEndSize = 100;

        /// <summary>
        /// Spin defaults to zero, so particles do not rotate unless these are set.
        /// </summary>
        public float MinStartSpin, MaxStartSpin;
        public float MinEndSpin, MaxEndSpin;

        /// <summary>
        /// Together with InverseSourceAlpha this is ordinary alpha blending: result = particle * a
        /// + background * (1 - a). For example, a = 0.25 gives 25% particle and 75% background.
        /// </summary>
        public Blend SourceBlend = Blend.SourceAlpha;

        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
