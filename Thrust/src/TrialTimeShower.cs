/*
 * Shows trial-mode warnings as the remaining time runs out, as red text centred near the bottom of
 * a 1280 by 720 layout. The text fades in, then fades out while growing. Update compares total
 * real time against the parallel m_times and m_strings arrays. Draw renders the current entry only
 * when the game runs as a trial.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Thrust
{
    public class TrialTimeShower
    {
        private const float SHOW_TIME_LONG = 3.0f; // seconds
        private const float SHOW_TIME_SHORT = 0.6f; // seconds
        private const float START_SCALE = 1.0f;
        private const float FADE_TIME = 0.2f; // seconds
        private const float MAX_ALPHA = 0.95f;

        private float m_showTimer;
        private Vector2 m_pos = new Vector2(1280f * 0.5f, 720f * 0.8f);

        private string m_headString = "";
        private string[] m_strings = { "4 mins remain",
                                       "2 mins remain", 
                                       "1 min remains", 
                                       "10 secs remain", 
                                       "5", "4", "3", "2", "1" };

        /// <summary>
        /// Seconds of total real time at which the matching entry in m_strings appears. They are in
        /// rising order, and Update indexes this array for every entry of m_strings.
        /// </summary>
        private float[] m_times = { 210f,
                                    330f,
                                    390f,
                                    440f,
                                    445f, 446f, 447f, 448f, 449f };

        private int m_lastShown = -1;
        private int m_currentlyShowing = -1;
        private float m_timeToShow = SHOW_TIME_LONG;

        public TrialTimeShower()
        {
        }

        public void Update(GameTime pTime)
        {
            // Only entries after the last one shown are checked. If several thresholds pass in one
            // frame, the loop ends on the latest one, so the earlier ones are never displayed.
            for (int t = m_lastShown + 1; t < m_strings.Length; ++t)
            {
                if (pTime.TotalRealTime.TotalSeconds > m_times[t])
                {
                    m_lastShown = t;
                    m_currentlyShowing = m_lastShown;
                    m_showTimer = 0f;
                    // Indices 0 to 3 are the minute and ten-second notices, shown for 3 s under a
                    // "Trial Mode" heading; the countdown digits show alone for 0.6 s.
                    if (t < 4)
                    {
                        m_timeToShow = SHOW_TIME_LONG;
                        m_headString = "  Trial Mode\n";
                    }
                    else
                    {
                        m_timeToShow = SHOW_TIME_SHORT;
                        m_headString = "";
                    }
                }
            }

            // Game time drives how long a message shows, while real time picks which message it
            // is.
            m_showTimer += (float)pTime.ElapsedGameTime.TotalSeconds;
            
        }

        public void Draw(SpriteBatch batch)
        {
            if (!Guide.IsTrialMode)
            {
                return;
            }

            if ((m_currentlyShowing >= 0)
                && (m_currentlyShowing < m_strings.Length)
                && (m_showTimer < m_timeToShow))
            {
                float scale = START_SCALE;
                float alpha = MAX_ALPHA;
                // Fades in over the first 0.2 s and out over the last 0.2 s. Example: a digit at
                // 0.5 s of its 0.6 s gives t = 0.5, alpha 0.475 and scale 1 + 0.25 * 4 = 2.
                if (m_showTimer < FADE_TIME)
                {
                    alpha *= (m_showTimer / FADE_TIME);
                }
                else if (m_showTimer > (m_timeToShow - FADE_TIME))
                {
                    // fade out and scale up
                    float t = (m_timeToShow - m_showTimer) / FADE_TIME;
                    alpha *= t;
                    scale += (1f - t) * (1f - t) * 4f;
                }
                Color col = Color.Red;
                col.A = (byte)(alpha * 255f);
                string str = m_headString + m_strings[m_currentlyShowing];
                // Half the measured size is used as the origin, so the text stays centred on m_pos
                // as it scales.
                Vector2 origPos = Game1.Instance.electrofied_big.MeasureString(str);
                batch.DrawString(Game1.Instance.electrofied_big,
                    str,
                    m_pos,
                    col,
                    0f,
                    new Vector2(origPos.X * 0.5f, origPos.Y * 0.5f),
                    scale,
                    SpriteEffects.None,
                    0f);
            }
        }

    }
}
