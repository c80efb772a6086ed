/*
 * Reads a level's XML file into a lap count, a start position and an ordered list of checkpoints.
 * LoadContent must run before Draw: it loads the four checkpoint models that all checkpoints
 * share, then passes the content manager on to each checkpoint. Update forwards to every
 * checkpoint. Draw also forwards to every checkpoint, handing each one the shared red and green
 * marker and line models.
 */
using System.Collections.Generic;
using System.IO;
using Fenvetia;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Thrust
{
    /// <summary>
    /// A level, read from its file in Content/Levels: where the craft starts, how many laps,
    /// and each checkpoint's two nodes, in tile units
    /// </summary>
    public class Level
    {
        /// <summary>
        /// World units per tile: a start at tile (3, 5) becomes (96, 160, 0).
        /// </summary>
        private const float TILE_SIZE = 32.0f;

        private string m_fileName;
        private int m_numLaps;
        private Vector3 m_start;
        private List<CheckPoint> m_checkPoints = new List<CheckPoint>();

        private Model m_checkPointRed;
        private Model m_checkPointGreen;
        private Model m_checkPointLineRed;
        private Model m_checkPointLineGreen;

        public Level(string fileName)
        {
            m_fileName = fileName;

            // The path is relative to the current directory, so a name such as "Level1" reads
            // Content/Levels/Level1.xml beside the game.
            XmlNode level = XmlNode.Load(Path.Combine(Path.Combine("Content", "Levels"), fileName + ".xml"));
            m_numLaps = level.av("laps").ToInt();
            // Only the start is scaled to world units here, and z stays 0. The checkpoint
            // coordinates below are handed over as the raw integers from the file.
            m_start = new Vector3(level.e("start").av("x").ToInt() * TILE_SIZE, level.e("start").av("y").ToInt() * TILE_SIZE, 0);

            // Elements other than checkpoint are skipped, and the checkpoints keep the order they
            // have in the file.
            foreach (XmlNode node in level.elements)
            {
                if (node.name == "checkpoint")
                {
                    // Each checkpoint's index is the list's count before it is added, so the first
                    // is 0 and the indices match list positions.
                    CheckPoint checkPoint = new CheckPoint(m_checkPoints.Count, node.av("x1").ToInt(), node.av("y1").ToInt());
                    checkPoint.AddNode(node.av("x2").ToInt(), node.av("y2").ToInt());
                    m_checkPoints.Add(checkPoint);
                }
            }
        }

        public int NumLaps { get { return m_numLaps; } }
        public Vector3 StartPosition { get { return m_start; } }
        public List<CheckPoint> CheckPoints { get { return m_checkPoints; } }

        public void LoadContent(ContentManager content)
        {
            m_checkPointRed = content.Load<Model>("Models\\CheckPointRed");
            m_checkPointGreen = content.Load<Model>("Models\\CheckPointGreen");
            m_checkPointLineRed = content.Load<Model>("Models\\CheckPointLineRed");
            m_checkPointLineGreen = content.Load<Model>("Models\\CheckPointLineGreen");

            foreach (CheckPoint checkPoint in m_checkPoints)
            {
                checkPoint.LoadContent(content);
            }
        }

        public void Update(GameTime gameTime)
        {
            foreach (CheckPoint checkPoint in m_checkPoints)
            {
                checkPoint.Update(gameTime);
            }
        }

        public void Draw()
        {
            foreach (CheckPoint checkPoint in m_checkPoints)
            {
                checkPoint.Draw(m_checkPointRed, m_checkPointGreen, m_checkPointLineRed, m_checkPointLineGreen);
            }
        }

        /// <summary>
        /// Gives the name passed to the constructor, without the .xml extension.
        /// </summary>
        public override string ToString()
        {
            return m_fileName;
        }
    }
}
