using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Fenvetia;

namespace MParticle
{

    #region ParticleSystem
    /// <summary>
    /// Point sprite particle system whose look is configured from XML settings
    /// and rendered with a shared particle effect.
    /// </summary>
    public class ParticleSystem
    {

        public System.String settingsName;
        public ParticleSettings settings;

        ContentManager content;

        Effect particleEffect;

        public bool xmlSideLoaded;
        public bool gfxSideLoaded;

        private EffectParameterCollection parameters;
        private GraphicsDevice device;
        private string TextureRoot;
        /// <summary>
        /// A ring with four moving indices, in ring order: retired, active, new, free. [active,
        /// new) is live and uploaded, [new, free) is added but not uploaded, [free, retired) is
        /// unused, and [retired, active) has expired but may still be read by the GPU.
        /// </summary>
        private ParticleVertex[] particles;
        private VertexBuffer vertexBuffer;
        private VertexDeclaration vertexDeclaration;
        private int firstActiveParticle;
        private int firstNewParticle;
        private int firstFreeParticle;
        private int firstRetiredParticle;
        private float currentTime;
        private int drawCounter;
        private static Random random = new Random();

        /// <summary>
        /// angle turns in the XY plane and angle_z lifts toward Z. Speed 10 with angle 0 and
        /// angle_z 0 gives (10, 0, 0); angle_z of pi/2 gives about (0, 0, 10).
        /// </summary>
        public static Vector3 FromPolar(float speed, float angle, float angle_z)
        {
            Vector3 a = Vector3.Zero;
            float speedOffset = (float)Math.Cos(angle_z) * speed;

            a.Z = (float)Math.Sin(angle_z) * speed;
            a.X = (float)Math.Cos(angle) * speedOffset;
            a.Y = (float)Math.Sin(angle) * speedOffset;

            return a;
        }



        /// <summary>
        /// Constructs a new particle system.
        /// </summary>
        public ParticleSystem(ContentManager content, System.String settingsName, GraphicsDevice dev, System.String TexDir)
        {
            this.content = content;
            this.settingsName = settingsName;
            this.device = dev;
            this.TextureRoot = TexDir;
            this.xmlSideLoaded = false;
            this.gfxSideLoaded = false;
            this.settings = new ParticleSettings();
        }

        /// <summary>
        /// <c>UploadSettings</c>
        /// Updates the preferences of the particle system based on parameters specified
        /// in the XML settings file.
        /// </summary>
        private void UploadSettings()
        {
            // Needs the cloned effect's parameters, so it runs only after LoadGraphicsContent has
            // set them.
            parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);
            parameters["Gravity"].SetValue(settings.Gravity);
            parameters["MinStartColor"].SetValue(settings.MinStartColor.ToVector4());
            parameters["MaxStartColor"].SetValue(settings.MaxStartColor.ToVector4());
            parameters["MinEndColor"].SetValue(settings.MinEndColor.ToVector4());
            parameters["MaxEndColor"].SetValue(settings.MaxEndColor.ToVector4());

            parameters["StartSpin"].SetValue(new Vector2(settings.MinStartSpin, settings.MaxStartSpin));
            parameters["EndSpin"].SetValue(new Vector2(settings.MinEndSpin, settings.MaxEndSpin));

            parameters["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));

            Texture2D tex = null;

            // A texture that fails to load leaves the effect's texture null instead of failing the
            // upload.
            try
            {
                tex = content.Load<Texture2D>(TextureRoot + "/" + settings.TextureName);
            }
            catch (Exception)
            {
                tex = null;
            }

            parameters["Texture"].SetValue(tex);
            particleEffect.CurrentTechnique = particleEffect.Techniques["RotatingParticles"];
        }

        protected void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // Reallocating drops every live particle and resets all four indices, so each
                // successful LoadSettings starts the system empty.
                particles = new ParticleVertex[10000];
                firstActiveParticle = firstNewParticle = firstFreeParticle = firstRetiredParticle = 0;

                // Load the particle effect.
                Effect effect = content.Load<Effect>("ParticleEffect");

                // If we have several particle systems, the content manager will return
                // a single shared effect instance to them all. But we want to preconfigure
                // the effect with parameters that are specific to this particular
                // particle system. By cloning the effect, we prevent one particle system
                // from stomping over the parameter settings of another.

                if (particleEffect != null)
                    particleEffect.Dispose();
                particleEffect = effect.Clone(device);
                parameters = particleEffect.Parameters;

                if (vertexDeclaration != null)
                    vertexDeclaration.Dispose();
                vertexDeclaration = new VertexDeclaration(device,
                                                          ParticleVertex.VertexElements);

                // On the first load the graphics side was not ready when LoadSettings parsed, so
                // the settings are uploaded here.
                if (xmlSideLoaded)
                    UploadSettings();

                gfxSideLoaded = true;
            }

            // Create a dynamic vertex buffer.
            BufferUsage bufferUsage = BufferUsage.WriteOnly | BufferUsage.Points;

            // 10000 vertices times ParticleVertex.SizeInBytes. With loadAllContent false only the
            // buffer is rebuilt, from an array that must already be allocated.
            int vertexBufferSize = ParticleVertex.SizeInBytes * particles.Length;

            if (vertexBuffer != null)
                vertexBuffer.Dispose();
            vertexBuffer = new VertexBuffer(device, vertexBufferSize, bufferUsage);
            vertexBuffer.SetData(particles);
        }

        /// <summary>
        /// <c>LoadSettings</c>
        /// Loads particle settings from an XML file.
        /// </summary>
        public bool LoadSettings(XmlNode Asset)
        {
            // On any exception the previous settings are restored and false is returned, so a bad
            // node leaves the last good settings in use.
            ParticleSettings backup = settings;
            settings = new ParticleSettings();

            try
            {
                // ErrorOut is set only for this parse and is reset on both paths.
                XmlNode.ErrorOut = true;
                settingsName = Asset.av("name").str;
                settings.TextureName = Asset.e("texture").av("name").str;
                // life is in frames at 60 per second, so life 90 becomes 1500 ms. The cast
                // truncates: life 1 becomes 16 ms.
                settings.Duration = new TimeSpan(0, 0, 0, 0, (int)((Asset.ev("life").ToInt() / 60f) * 1000f));
                settings.Gravity = Asset.ev("gravity").ToVector3();

                settings.MinStartColor = Asset.e("color").av("startMin").ToColor();
                settings.MaxStartColor = Asset.e("color").av("startMax").ToColor();
                settings.MinEndColor = Asset.e("color").av("endMin").ToColor();
                settings.MaxEndColor = Asset.e("color").av("endMax").ToColor();

                settings.MinStartSpin = Asset.e("spin").av("startMin").ToFloat();
                settings.MaxStartSpin = Asset.e("spin").av("startMax").ToFloat();
                settings.MinEndSpin = Asset.e("spin").av("endMin").ToFloat();
                settings.MaxEndSpin = Asset.e("spin").av("endMax").ToFloat();

                settings.MinStartSize = Asset.e("size").av("startMin").ToFloat();
                settings.MaxStartSize = Asset.e("size").av("startMax").ToFloat();
                settings.MinEndSize = Asset.e("size").av("endMin").ToFloat();
                settings.MaxEndSize = Asset.e("size").av("endMax").ToFloat();

                settings.SourceBlend = Asset.ev("SourceBlend").ToBlend();
                settings.DestinationBlend = Asset.ev("DestinationBlend").ToBlend();

                if (gfxSideLoaded)
                    UploadSettings();
            }
            catch (Exception)
            {
                XmlNode.ErrorOut = false;
                settings = backup;
                return false;
            }

            xmlSideLoaded = true;
            XmlNode.ErrorOut = false;

            LoadGraphicsContent(true);

            return true;
        }

        /// <summary>
        /// <c>Update</c>
        /// Updates the particle system.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            //Only update/draw if validated
            if (!(xmlSideLoaded && gfxSideLoaded))
                return;

            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Retire runs before Free, so particles retired this frame are stamped with the
            // current drawCounter and still wait out their hold.
            RetireActiveParticles();
            FreeRetiredParticles();

            // If we let our timer go on increasing for ever, it would eventually
            // run out of floating point precision, at which point the particles
            // would render incorrectly. An easy way to prevent this is to notice
            // that the time value doesn't matter when no particles are being drawn,
            // so we can reset it back to zero any time the active queue is empty.

            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;

            // Ages are measured only for retired particles, so the counter can restart when none
            // are retired.
            if (firstRetiredParticle == firstActiveParticle)
                drawCounter = 0;
        }


        /// <summary>
        /// <c>RetireActiveParticles</c>
        /// Helper for checking when active particles have reached the end of
        /// their life. It moves old particles from the active area of the queue
        /// to the retired section.
        /// </summary>
        void RetireActiveParticles()
        {
            float particleDuration = (float)settings.Duration.TotalSeconds;

            while (firstActiveParticle != firstNewParticle)
            {
                // While a particle is active, Time holds its birth time.
                float particleAge = currentTime - particles[firstActiveParticle].Time;

                if (particleAge < particleDuration)
                    break;

                // Once a particle is retired, Time is reused for the draw count at retirement,
                // which FreeRetiredParticles compares against.
                particles[firstActiveParticle].Time = drawCounter;

                firstActiveParticle++;

                if (firstActiveParticle >= particles.Length)
                    firstActiveParticle = 0;
            }
        }

        public void ClearAllParticles()
        {
            particles = new ParticleVertex[10000];
            firstActiveParticle = firstNewParticle = firstFreeParticle = firstRetiredParticle = 0;
            // Needs the vertex buffer, so this is only valid after the graphics side has loaded.
            vertexBuffer.SetData(particles);
        }


        /// <summary>
        /// <c>FreeRetiredParticles</c>
        /// Helper for checking when retired particles have been kept around long
        /// enough that we can be sure the GPU is no longer using them. It moves
        /// old particles from the retired area of the queue to the free section.
        /// </summary>
        void FreeRetiredParticles()
        {
            while (firstRetiredParticle != firstActiveParticle)
            {
                // A slot retired at drawCounter 7 is freed once drawCounter reaches 10.
                int age = drawCounter - (int)particles[firstRetiredParticle].Time;

                // We always hold on to the most recent in case we are going to draw multiple batches (since the graphics
                // device will not have had a chance to update between each batch)
                const int kHoldOnNumBatches = 3;
                if (age < kHoldOnNumBatches)
                    break;

                firstRetiredParticle++;

                if (firstRetiredParticle >= particles.Length)
                    firstRetiredParticle = 0;
            }
        }

        /// <summary>
        /// <c>Draw</c>
        /// Draws the particle system.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            //Only update/draw if validated
            if (!(xmlSideLoaded && gfxSideLoaded))
                return;

            // New particles are uploaded before drawing so this frame shows them.
            if (firstNewParticle != firstFreeParticle)
                AddNewParticlesToVertexBuffer();

            if (firstActiveParticle != firstFreeParticle)
            {
                SetParticleRenderStates(device.RenderState);

                // Set the particle effect parameters.

                parameters["ViewportHeight"].SetValue(device.Viewport.Height);

                parameters["CurrentTime"].SetValue(currentTime);

                // Activate the particle vertex and pixel shaders.

                device.Vertices[0].SetSource(vertexBuffer, 0, ParticleVertex.SizeInBytes);
                device.VertexDeclaration = vertexDeclaration;

                particleEffect.Begin();

                foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    // The live range may wrap, and then it is drawn in two calls: with 10000
                    // slots, active 9990 and free 5 draw 10 points from 9990, then 5 from 0.
                    if (firstActiveParticle < firstFreeParticle)
                    {
                        device.DrawPrimitives(PrimitiveType.PointList, firstActiveParticle, firstFreeParticle - firstActiveParticle);
                    }
                    else
                    {
                        device.DrawPrimitives(PrimitiveType.PointList, firstActiveParticle, particles.Length - firstActiveParticle);


                        if (firstFreeParticle > 0)
                        {
                            device.DrawPrimitives(PrimitiveType.PointList, 0, firstFreeParticle);
                        }
                    }


                    pass.End();
                }

                particleEffect.End();

                // shutdown
                device.Vertices[0].SetSource(null, 0, 0);
                // Only point sprites and depth writes are restored; blending and alpha test stay
                // as SetParticleRenderStates left them.
                device.RenderState.PointSpriteEnable = false;
                device.RenderState.DepthBufferWriteEnable = true;
            }

            // Counts every validated Draw, whether or not anything was drawn, as the clock for
            // freeing retired slots.
            drawCounter++;
        }

        void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleVertex.SizeInBytes;

            if (firstNewParticle < firstFreeParticle)
            {
                // The buffer offset is in bytes (index times stride), while the array start and
                // count are in vertices.
                vertexBuffer.SetData(firstNewParticle * stride, particles,
                                 firstNewParticle,
                                 firstFreeParticle - firstNewParticle,
                                 stride);
            }
            else
            {
                vertexBuffer.SetData(firstNewParticle * stride, particles,
                                 firstNewParticle,
                                 particles.Length - firstNewParticle,
                                 stride);

                if (firstFreeParticle > 0)
                {
                    vertexBuffer.SetData(0, particles,
                                     0,
                                     firstFreeParticle,
                                     stride);
                }
            }


            // Everything added is now on the GPU.
            firstNewParticle = firstFreeParticle;
        }

        private void SetParticleRenderStates(RenderState renderState)
        {
            renderState.PointSpriteEnable = true;
            renderState.PointSizeMax = 2048;

            renderState.AlphaBlendEnable = true;
            renderState.AlphaBlendOperation = BlendFunction.Add;
            renderState.SourceBlend = settings.SourceBlend;
            renderState.DestinationBlend = settings.DestinationBlend;

            renderState.AlphaTestEnable = true;
            // Alpha test greater than 0 skips fully transparent texels.
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.ReferenceAlpha = 0;

            renderState.DepthBufferEnable = true;
            // Depth test stays on so scenery hides particles, but particles write no depth, so
            // they do not hide each other.
            renderState.DepthBufferWriteEnable = false;

        }

        /// <summary>
        /// <c>SetCamera</c>
        /// Sets the camera matrices inside of the particle effect file.
        /// </summary>
        /// <param name="view">The camera view matrix.</param>
        /// <param name="projection">The camera projection matrix.</param>
        public void SetCamera(Matrix view, Matrix projection)
        {
            // Needs the parameters set by LoadGraphicsContent.
            parameters["View"].SetValue(view);
            parameters["Projection"].SetValue(projection);
        }

        /// <summary>
        /// <c>AddParticle</c>
        /// Adds a new particle to the system.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            //Only update/draw if validated
            if (!(xmlSideLoaded && gfxSideLoaded))
                return;

            // Figure out where in the circular queue to allocate the new particle.
            int nextFreeParticle = firstFreeParticle + 1;

            // One slot is always left empty so a full ring differs from an empty one; 10000 slots
            // hold at most 9999 particles.
            if (nextFreeParticle >= particles.Length)
                nextFreeParticle = 0;

            // If there are no free particles, we just have to give up.
            if (nextFreeParticle == firstRetiredParticle)
                return;

            // Next(0xFF) returns 0 to 254, so each channel stays below 255.
            Color random = new Color((byte)ParticleSystem.random.Next(0xFF), (byte)ParticleSystem.random.Next(0xFF), (byte)ParticleSystem.random.Next(0xFF), (byte)ParticleSystem.random.Next(0xFF));

            // Fill in the particle vertex structure.

            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            particles[firstFreeParticle].Random = random;
            // Birth time, from which RetireActiveParticles measures age.
            particles[firstFreeParticle].Time = currentTime;

            firstFreeParticle = nextFreeParticle;
        }
    }
#endregion

}
