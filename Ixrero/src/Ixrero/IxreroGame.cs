/*
 * Shows an animated logo at startup and then hands each frame to a concrete game through the
 * abstract HBUpdate and HBDraw hooks. Draw and Update play the logo until its last frame, then
 * drop it and call the hooks from then on. The constructor allows only one live game through a
 * weakly held static Instance, which GameName also reads. Each Update also pumps the gamer
 * services and, once InitializeLiveShareConnection has been called, wakes a background thread that
 * updates the share connection.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;
using System.Reflection;
using Ixrero.LiveSharing;
using SwfSharp;
using SwfSharp.XNA;

namespace Ixrero
{
    /// <summary>
    /// Basic Ixrero Game class 
    /// </summary>
    public abstract class IxreroGame : Game
    {
        protected override void Draw(GameTime gameTime)
        {
            // While the logo is loaded, the subclass's HBDraw is not called at all.
            if (m_hbfLogo == null)
                this.HBDraw(gameTime);
            else
            {
                GraphicsDevice.Clear(Color.Black);
                m_hbfLogo.Draw();
            }
        }

        /// <summary>
        /// The base Update is not called here, so game components only update when a subclass calls
        /// BaseUpdate.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // AutoResetEvent lets the worker run at most one ShareConnection.Update per wait, so
            // several signals before it wakes collapse into one.
            if (ShareConnectionUpdateEvent != null)
                ShareConnectionUpdateEvent.Set();

            // GamerServices is updated directly here rather than through base.Update.
            GamerServices.Update(gameTime);
            Ixrero.GamerServices.GuideHelper.Update(gameTime);

            if (m_hbfLogo == null)
                this.HBUpdate(gameTime);
            else if (m_hbfLogo.CurrentFrame < m_hbfLogo.Definition.Frames.Count - 1)
                m_hbfLogo.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            else
            {
                m_hbfLogo = null;
                m_hbgLogoRenderer = null;
                // Collect, wait for finalizers, then collect again, so objects freed by the logo's
                // finalizers are reclaimed before gameplay starts.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                // The subclass gets its first HBUpdate on the same frame the logo ends.
                this.HBUpdate(gameTime);
            }
        }

        /// <summary>
        /// Held weakly, so a game that has been garbage collected no longer blocks a new instance
        /// in the constructor.
        /// </summary>
        private static WeakReference _instanceRef;

        internal static IxreroGame Instance
        {
            get
            {
                return _instanceRef == null ? null : _instanceRef.Target as IxreroGame;
            }
            set
            {
                _instanceRef = new WeakReference(value);
            }
        }

        protected IxreroGame()
        {
            // Throws if another game is still alive.
            if (Instance == null)
                Instance = this;
            else
                throw new Exception("Only one instance of the 'IxreroGame' class can be created at any one time!");

            GamerServices = new GamerServicesComponent(this);
            GraphicsManager = new GraphicsDeviceManager(this);

            GamerServices.Initialize();
        }

        private AutoResetEvent ShareConnectionUpdateEvent;
        private Thread ShareConnectionUpdateThread;

        /// <summary>
        /// Instantiates a new instance of the LiveShareConnection for this game, and sets up a
        /// thread dedicated to updating it.
        /// </summary>
        public void InitializeLiveShareConnection()
        {
            // Calling this again is a no-op, so only one connection and one worker thread ever
            // exist per game.
            if (this.ShareConnection == null)
            {
                this.ShareConnection = new LiveShareConnection();
                this.ShareConnectionUpdateEvent = new AutoResetEvent(false);
                this.ShareConnectionUpdateThread = new Thread(ShareConnectionUpdateThreadStart);
                // A background thread does not keep the process alive after the game exits.
                this.ShareConnectionUpdateThread.IsBackground = true;
                this.ShareConnectionUpdateThread.Start();
            }
        }

        private void ShareConnectionUpdateThreadStart()
        {
            Thread.CurrentThread.SetProcessorAffinity(5);
            while (true)
            {
                this.ShareConnectionUpdateEvent.WaitOne();
                this.ShareConnection.Update();
            }
        }

        private AudioEngine audioEngine;

        public AudioEngine AudioEngine
        {
            get { return audioEngine; }
            protected set
            {
                audioEngine = value;
            }
        }

        public GraphicsDeviceManager GraphicsManager
        {
            get;
            private set;
        }

        public GamerServicesComponent GamerServices
        {
            get;
            private set;
        }

        public static string GameName
        {
            get
            {
                // Reads AssemblyTitleAttribute from the assembly of the concrete subclass, so it
                // needs a live Instance and that attribute set.
                return
                    (Attribute.GetCustomAttribute(
                        Instance.GetType().Assembly,
                        typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute).Title;
            }
        }

        public LiveShareConnection ShareConnection
        {
            get;
            private set;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The logo must be loaded here, before the first Update, or Draw and Update go
            // straight to the hooks.
            m_hbgLogoRenderer = new Renderer(this);
            m_hbfLogo = SwfTemplate.LoadSwf(Path.Combine(Content.RootDirectory, "IxreroContent\\Ixrero_Logo_Animate_HBF.swf")).Create(m_hbgLogoRenderer);
            base.LoadContent();
        }

        /// <summary>
        /// Gives subclasses access to the base Game draw, which Draw above never calls.
        /// </summary>
        protected void BaseDraw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        protected void BaseUpdate(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected abstract void HBDraw(GameTime gameTime);
        protected abstract void HBUpdate(GameTime gameTime);
        private IRenderer m_hbgLogoRenderer = null;
        private IRoot m_hbfLogo = null;
    }
}
