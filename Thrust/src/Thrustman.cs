/*
 * Simulates and draws one player's craft in a plane. Each Update reads the pad and turns trigger
 * or stick input into spin and push, following that player's control mode. It then steps spin,
 * velocity and position over the frame time, with drag. The same input drives rumble and a thrust
 * sound cue, which StopSounds and Destroy shut off. The positions before and after each frame are
 * kept for checkpoint tests. A menu craft turns and builds velocity but never moves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Thrust.Source;

namespace Thrust
{
    /// <summary>
    /// Base holding an id and team that the craft sets in its constructor. The id selects which
    /// player's control options apply.
    /// </summary>
    public class Player
    {
        public enum Team
        {
            TEAM_RED,
            TEAM_BLUE,
            TEAM_INVALID,
        }

        protected int m_playerId;
        protected Team m_team;

        public int PlayerId { get { return m_playerId; } }
        public Team PlayerTeam { get { return m_team; } }
    }

    /// <summary>
    /// A player's craft: two thrusters, one each side, fired by the triggers (or thrust along the stick)
    /// </summary>
    public class Thrustman : Player
    {
        public enum PlayerColour
        {
            RED,
            BLUE,
            GREEN,
            YELLOW,
        }

        /// <summary>
        /// With both thrusters full, push has length 1, so acceleration is 600. Drag then caps
        /// steady speed at 600 / 1.5 = 400 units per second.
        /// </summary>
        private const float THRUST = 600.0f;        // units per second squared, both thrusters
        /// <summary>
        /// One full trigger adds 6 to spin per second. With drag 1.5, spin settles at 6 / 1.5 = 4
        /// radians per second.
        /// </summary>
        private const float TURN_RATE = 6.0f;       // radians per second squared, one thruster
        private const float DRAG = 1.5f;            // per second

        private PlayerIndex m_pad;
        private bool m_menuCraft;
        private Model m_model;
        private Cue m_thrustCue;

        private Vector3 m_position;
        private Vector3 m_lastPosition;
        private Vector3 m_velocity;
        private float m_angle;
        private float m_spin;

        public Thrustman(int playerId, Team team, PlayerIndex pad, bool menuCraft)
        {
            m_playerId = playerId;
            m_team = team;
            m_pad = pad;
            m_menuCraft = menuCraft;
        }

        public Vector3 Velocity { get { return m_velocity; } }

        public void SetPosition(Vector3 position)
        {
            // Setting both points together makes the collision segment zero-length until the next
            // Update, so a moved craft sweeps across nothing on the way.
            m_position = m_lastPosition = position;
        }

        public void LoadContent(ContentManager content)
        {
            m_model = content.Load<Model>("Models\\Thrustman");
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float left = IMenuScreen.GetLeftTrigger(m_pad);
            float right = IMenuScreen.GetRightTrigger(m_pad);
            Vector2 stick = GamePad.GetState(m_pad).ThumbSticks.Left;
            Vector3 push;

            switch (GameWork.Instance.Options.GetControlMode(m_playerId))
            {
                case GameWork.OptionsData.ControlModeType.STICK_MODE:
                    // In stick mode the craft faces the stick, and the push is the stick vector
                    // itself. left and right only feed rumble and sound, each taking half the
                    // tilt.
                    push = new Vector3(stick.X, stick.Y, 0);
                    left = right = push.Length() * 0.5f;
                    // A centred stick keeps the last heading instead of using Atan2(0, 0).
                    if (push != Vector3.Zero)
                        m_angle = (float)Math.Atan2(stick.Y, stick.X);
                    break;
                case GameWork.OptionsData.ControlModeType.TRIGGERS_REVERSED:
                    // Reversed mode swaps the two trigger values, then runs the same steering as
                    // the default.
                    float swap = left;
                    left = right;
                    right = swap;
                    goto default;
                default:
                    // the left thruster turns the craft right, the right one left
                    m_spin += (right - left) * TURN_RATE * dt;
                    // Spin is updated first, then the angle moves by the new spin. At 60 fps, one
                    // full trigger adds 0.1 to spin in the first frame.
                    m_angle += m_spin * dt;
                    // Push points along the heading, with a length equal to the triggers' average:
                    // one full trigger gives 0.5, both give 1.
                    push = new Vector3((float)Math.Cos(m_angle), (float)Math.Sin(m_angle), 0) * (left + right) * 0.5f;
                    break;
            }

            // At 60 fps each frame keeps 1 - 1.5 / 60 = 97.5% of spin and velocity. Spin also
            // decays in stick mode, where nothing feeds it.
            m_spin -= m_spin * DRAG * dt;
            // The push is added before drag is taken off, so drag also trims this frame's gain.
            m_velocity += push * THRUST * dt;
            m_velocity -= m_velocity * DRAG * dt;

            // Recorded for a menu craft too, whose two points then always match.
            m_lastPosition = m_position;
            if (!m_menuCraft)
                m_position += m_velocity * dt;

            // Any positive sum, however slight, counts as thrusting.
            bool thrusting = left + right > 0;
            // Rumble is only on while thrusting and with that player's rumble option set. The
            // motors take left and right as they stand after any reversed-mode swap.
            if (thrusting && GameWork.Instance.Options.GetControlRumble(m_playerId))
                GamePad.SetVibration(m_pad, left, right);
            else
                GamePad.SetVibration(m_pad, 0, 0);

            // One cue is kept through a stretch of thrusting. When thrust stops, the cue is
            // stopped and dropped, so the next thrust starts a fresh cue.
            if (thrusting && m_thrustCue == null)
            {
                m_thrustCue = GameWork.Instance.SoundBank.GetCue("Thrust");
                m_thrustCue.Play();
            }
            else if (!thrusting)
            {
                StopSounds();
            }
        }

        public void Draw()
        {
            // Rotation comes first and translation second, so the model turns about its own origin
            // before being placed.
            DrawUtils.DrawModel(m_model, Matrix.CreateRotationZ(m_angle) * Matrix.CreateTranslation(m_position));
        }

        public void StopSounds()
        {
            if (m_thrustCue != null)
            {
                m_thrustCue.Stop(AudioStopOptions.Immediate);
                m_thrustCue = null;
            }
        }

        /// <summary>
        /// Stops the sound and resets the pad's vibration, which otherwise stays at its last level.
        /// </summary>
        public void Destroy()
        {
            StopSounds();
            GamePad.SetVibration(m_pad, 0, 0);
        }

        /// <summary>
        /// The path the craft moved along in the last frame
        /// </summary>
        public List<Vector3> GetCheckPointCollisionPoints()
        {
            // A fresh two-point list on each call: where the last Update began and where it ended.
            return new List<Vector3> { m_lastPosition, m_position };
        }
    }
}
