/*
 * Loads a numbered run of textures and loops them as a flipbook at a fixed position and scale. The
 * constructor works out the digit width from the trailing zeros of the first name, then loads
 * zero-padded names from 0 upward until a load fails. Update advances one frame every
 * m_ticksPerFrame calls and wraps back to the start, and Draw shows the current frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Thrust
{
    public class ImageSequence
    {
        public ImageSequence(string firstImage, int ticksPerFrame, Vector2 pos, float scale)
        {
            m_scale = scale;
            m_pos = pos;
            m_ticksPerFrame = ticksPerFrame;
            string testfile = firstImage;
            int digitcount = 0;

            // For "anim_0000" this strips four zeros, giving the base "anim_" and a width of 4, so
            // the names tried are anim_0000, anim_0001 and so on; a name with no trailing zeros
            // gets no padding.
            while (testfile[testfile.Length - 1] == '0')
            {
                digitcount++;
                testfile = testfile.Substring(0, testfile.Length-1);
            }

            int i = 0;

            while (true)
            {
                string nextnum = "" + i;
                while (nextnum.Length < digitcount)
                {
                    nextnum = "0" + nextnum;
                }
                try
                {
                    Texture2D p = Game1.Instance.Content.Load<Texture2D>(testfile + nextnum);

                    m_images.Add(p);
                }
                catch
                {
                    // The first index that fails to load ends the sequence, so a gap in the
                    // numbering stops loading there.
                    break;
                }
                i++;
            }
        }

        int m_currentFrame = 0;
        int m_ticksPerFrame = 4;
        int m_frameTicker = 0;

        List<Texture2D> m_images = new List<Texture2D>();

        Vector2 m_pos;
        float m_scale = 1.0f;

        public void Update(GameTime pTime)
        {
            if (++m_frameTicker >= m_ticksPerFrame)
            {
                m_frameTicker = 0;
                m_currentFrame++;
            }
            // Wraps back to frame 0 after the last loaded image, so the sequence loops.
            if (m_currentFrame >= m_images.Count) m_currentFrame = 0;
        }

        public void Draw(SpriteBatch batch)
        {
            Texture2D p = m_images[m_currentFrame];
            if (p != null)
            {
                batch.Draw(p, m_pos, null, Color.White, 0.0f, Vector2.Zero, m_scale, SpriteEffects.None, 0.0f);
            }
        }

        public void Play()
        {

        }

    }
}
