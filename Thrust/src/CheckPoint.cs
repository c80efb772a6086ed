/*
 * Models a race checkpoint as a line segment between two grid nodes. It tests whether a player's
 * shape crosses that segment, and draws it as two end markers joined by a stretched line model.
 * The constructor fixes the first end. AddNode then sets the second end and works out the angle
 * and scale that Draw needs; until then both ends coincide and IsValid is false. TestCheckPoint
 * turns the player's collision points into a closed ring of segments and runs each one through the
 * private Intersect test, which uses only X and Y. Trigger and Untrigger switch the models between
 * green and red, and Update counts down the flicker ticker that Draw reads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Thrust.Source;

namespace Thrust
{
    public class CheckPoint
    {
        #region Constant Values
        /// <summary>
        /// World size of one grid cell, so node coordinates are multiplied by it; it is also the
        /// unscaled length of the line model, so m_lineScaler is the segment length divided by 32.
        /// </summary>
        private const float BASE_LINE_MODEL_WIDTH = 32;                     // must match model
        /// <summary>
        /// Z given to both ends; Intersect ignores Z.
        /// </summary>
        private const float DEPTH = -16.0f;
        #endregion

        private float m_width;
        private float m_lineAngle;
        private int m_flickerTicker;
        private bool m_triggered = false;
        private int m_id;
        public int ID { get { return m_id; } }
        #region Member Variables
        /// <summary>
        /// Segment endpoints; pos1 equal to pos2 means only the first node has been set.
        /// </summary>
        private Ixrero.ColLine m_collision = new Ixrero.ColLine(Vector3.Zero, Vector3.Zero);
        private float m_lineScaler = 1.0f;
        /// <summary>
        /// Added to every node position; as a zero vector it leaves the ends on exact multiples of
        /// BASE_LINE_MODEL_WIDTH.
        /// </summary>
        private Vector3 TILE_OFFSET = new Vector3(0f, 0f, 0f);
        #endregion

        /**
         *  AddNode()
         *
         *  Adds a node to a checkpoint 
         *  We need two of them before the line collision is established
         */
        
        public bool AddNode(int x, int y)
        {
            // The second node is accepted only while the ends coincide, so later calls return
            // false. Example: a checkpoint built at (2,3) and given node (5,3) gets ends
            // (64,96,-16) and (160,96,-16), angle 0 and scaler 96/32 = 3. A node equal to the
            // first leaves the ends equal, so a further call can still set the second end.
            if (m_collision.pos2 == m_collision.pos1)
            {
                m_collision.pos2 = new Vector3(x * BASE_LINE_MODEL_WIDTH, y * BASE_LINE_MODEL_WIDTH, DEPTH) + TILE_OFFSET;
                m_width = (m_collision.pos1 - m_collision.pos2).Length();

                Vector3 delta = m_collision.pos2 - m_collision.pos1;
                m_lineAngle = (float)Math.Atan2(delta.Y, delta.X);
                m_lineScaler = delta.Length() / BASE_LINE_MODEL_WIDTH;

                return true;
            }
            return false;
        }

        #region Constructor
        public CheckPoint(int id, int x, int y)
        {
            m_id = id;
            // Both ends start at the same point, which AddNode and IsValid read as the second node
            // not yet being set.
            m_collision.pos2 = m_collision.pos1 = new Vector3(x * BASE_LINE_MODEL_WIDTH, y * BASE_LINE_MODEL_WIDTH, DEPTH) + TILE_OFFSET;
        }
        #endregion

        #region Test Check Point
        public int TestCheckPoint(Thrustman player)
        {
            int checkPointID = -1;

            // Only player ids 0 to 3 are tested; any other id is logged and gives -1.
            if (player.PlayerId >= 0 && player.PlayerId < 4)
            {
                List<Vector3> collisionPoints = player.GetCheckPointCollisionPoints();
                // Starting from the last point makes the first segment run from the last point to
                // the first, closing the ring. An empty list makes this index throw.
                Vector3 lastPoint = collisionPoints[collisionPoints.Count-1];

                foreach(Vector3 newPoint in collisionPoints)
                {
                    Ixrero.ColLine playerLine = new Ixrero.ColLine(lastPoint, newPoint);
                
                    Vector3 intersection;
                    // The first hit stops the scan. The intersection point itself is not used, and
                    // nothing is triggered here, so the caller acts on the returned id.
                    if (Intersect(m_collision, playerLine, out intersection))
                    {
                        checkPointID = m_id;
                        break;
                    }

                    lastPoint = newPoint;
                }
            }
            else
            {
                System.Console.WriteLine("Invalid PlayerId " + player.PlayerId);
            }

            return checkPointID;
        }
        #endregion

        #region Load Content
        public void LoadContent(ContentManager Content)
        {
        }
        #endregion

        public override string ToString()
        {
            return "CheckPoint";
        }

        #region Draw
        /**
        * Draw(Model, Model, Model, Model)
        *
        * draws this line with a given model and color map for checkpointness
        */
        public void Draw(Model checkPointModelRed, Model checkPointModelGreen, Model checkPointLineRed, Model checkPointLineGreen)
        {
            // While the ticker is nonzero, only frames where it is a multiple of 4 are drawn,
            // which gives the flicker; for example ticks 7, 6, 5, 4 draw only at 4. At zero it
            // always draws.
            if ((m_flickerTicker & 3) != 0)
            {
                return;
            }

            Model selectedModel = (m_triggered) ? checkPointModelGreen : checkPointModelRed;
            // Each end marker is stood upright by a quarter turn about X and then moved to its
            // end.
            Matrix world = (Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateTranslation(m_collision.pos1));
            DrawUtils.DrawModel(selectedModel, world);

            world = (Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateTranslation(m_collision.pos2));
            DrawUtils.DrawModel(selectedModel, world);

            Model selectedLineModel = (m_triggered) ? checkPointLineGreen : checkPointLineRed;

            // Applied left to right: stretch the 32-unit line along X to the segment length, stand
            // it up, turn it to the segment angle, then move it to the midpoint. Another order
            // would stretch or turn the line about the wrong axis.
            world = Matrix.CreateScale(new Vector3(m_lineScaler, 1.0f, 1.0f)) *
                    Matrix.CreateRotationX(MathHelper.PiOver2) *
                    Matrix.CreateRotationZ(m_lineAngle) *
                    Matrix.CreateTranslation((m_collision.pos2 + m_collision.pos1) * 0.5f);

            DrawUtils.DrawModel(selectedLineModel, world);
        }
        #endregion


        #region Update
        /**
         *  Update()
         *
         *  Called once a frame to update the checkpoint. Counts down the
         *  flicker animation
         */
        public void Update(GameTime time)
        {
            if (m_flickerTicker > 0)
            {
                m_flickerTicker--;
            }
        }
        #endregion

        public bool IsValid()
        {
            // True once AddNode has set a second end distinct from the first.
            return (m_collision.pos1 != m_collision.pos2);
        }

        #region Intersection Code
        /// <summary>
        /// Parametric 2D segment test. a is the denominator, the cross product of the two
        /// directions, and ua = b/a and ub = c/a are the fractions along line1 and line2 where the
        /// infinite lines meet; when both lie in [0,1] the segments cross. Z of the result stays
        /// zero.
        /// </summary>
        private bool Intersect(Ixrero.ColLine line1, Ixrero.ColLine line2, out Vector3 intersection)
        {
            intersection = Vector3.Zero;

            float a = (line2.pos2.Y - line2.pos1.Y) * (line1.pos2.X - line1.pos1.X) - (line2.pos2.X - line2.pos1.X) * (line1.pos2.Y - line1.pos1.Y);
            float b = (line2.pos2.X - line2.pos1.X) * (line1.pos1.Y - line2.pos1.Y) - (line2.pos2.Y - line2.pos1.Y) * (line1.pos1.X - line2.pos1.X);
            float c = (line1.pos2.X - line1.pos1.X) * (line1.pos1.Y - line2.pos1.Y) - (line1.pos2.Y - line1.pos1.Y) * (line1.pos1.X - line2.pos1.X);

            // a equal to zero means the directions are parallel. If b and c are also zero the
            // lines are collinear, and the test checks whether either end of line1 falls inside
            // line2's X and Y range.
            if (a == 0.0f)
            {
                // Coincedent?

                if (b == 0.0f && c == 0.0f)
                {
                    if (    ((line1.pos1.X >= line2.pos1.X && line1.pos1.X <= line2.pos2.X) || (line1.pos1.X <= line2.pos1.X && line1.pos1.X >= line2.pos2.X)) &&
                            ((line1.pos1.Y >= line2.pos1.Y && line1.pos1.Y <= line2.pos2.Y) || (line1.pos1.Y <= line2.pos1.Y && line1.pos1.Y >= line2.pos2.Y)))
                    {
                        intersection = line1.pos1;
                        return true;
                    }

                    if (    ((line1.pos2.X >= line2.pos1.X && line1.pos2.X <= line2.pos2.X) || (line1.pos2.X <= line2.pos1.X && line1.pos2.X >= line2.pos2.X)) &&
                            ((line1.pos2.Y >= line2.pos1.Y && line1.pos2.Y <= line2.pos2.Y) || (line1.pos2.Y <= line2.pos1.Y && line1.pos2.Y >= line2.pos2.Y)))
                    {
                        intersection = line1.pos2;
                        return true;
                    }

                    return false;
                }

                // parallel

                return false;
            }

            
            float ua = b / a;
            float ub = c / a;

            // Example: line1 (0,0)-(2,0) and line2 (1,-1)-(1,1) give a = 4, b = 2 and c = 2, so ua
            // = ub = 0.5 and the intersection is (1,0).
            if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
            {
                intersection.X = line1.pos1.X + (ua * (line1.pos2.X - line1.pos1.X));
                intersection.Y = line1.pos1.Y + (ua * (line1.pos2.Y - line1.pos1.Y));

                return true;
            }

            return false;
        }
        #endregion
        
        #region public functions
        /// <summary>
        /// Marks the checkpoint passed so Draw uses the green models, and fires a particle emitter
        /// at each end plus a sound cue.
        /// </summary>
        public void Trigger()
        {
            m_triggered = true;

            GameWork.Instance.ParticleSystem.AddEmitter("triggerCheckpoint").SetPos(m_collision.pos1);
            GameWork.Instance.ParticleSystem.AddEmitter("triggerCheckpoint").SetPos(m_collision.pos2);
            GameWork.Instance.SoundBank.PlayCue("TriggerCheckpoint");

        }

        /// <summary>
        /// Goes back to the red models without any effects.
        /// </summary>
        internal void Untrigger()
        {
            m_triggered = false;
        }
        #endregion

    }
}
