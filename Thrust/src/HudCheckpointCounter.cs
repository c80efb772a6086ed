/*
 * Draws a centred HUD line showing how many checkpoints have been collected out of a fixed total,
 * and turns it into a green completion message once the two match. The count is pushed in through
 * SetCheckPointsDone. On the first Draw that sees the count equal the total, a one-time overlay is
 * shown if player 0 exists, and the text is enlarged and then shrunk back a step on each later
 * Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Thrust.Source;
using Thrusts;

namespace Thrust
{
//
// Shows the number of checkpoints collected out of the number required
//
public class HudCheckPointCounter
{
    private int m_checkpoints;
    private int m_total;
    /// <summary>
    /// Set on the first completed Draw, so the overlay and the enlargement fire only once.
    /// </summary>
    private bool isLast = false;
    private float scale = 1.0f;
    public HudCheckPointCounter(int total )
    {
        m_checkpoints = 0;
        m_total = total;
    }

    public void Update(float timeElapsed)
    {
    }

    public void SetCheckPointsDone(int points)
    {
        m_checkpoints = points;
    }

    public void Draw( SpriteBatch spriteBatch, SpriteFont font )
    {
        string text = "";
        Color col = Color.Red;

        if (m_checkpoints != m_total)
        {
            text = "" + m_checkpoints + "/" + m_total + " CheckPoints";
        }
        else
        {
            text = "CheckPoints complete!";
            col = Color.Green;
        }

        if (m_checkpoints == m_total && !isLast)
        {
            isLast = true;
            scale = 1.8f;
            if (GameWork.Instance.GetPlayer(0) != null)
            {
                HudOverlay.Instance.ShowOverlay("Textures\\hud_last_check", 0, -Game1.Instance.GraphicsDevice.Viewport.Height/4.0f);
            }
        }

        if (isLast)
        {
            if (scale > 1)
            {
                // Starting from 1.8, the text gets back to 1 after 27 draws (0.8 / 0.03 is about
                // 26.7), and the clamp keeps it from dipping below normal size.
                scale -= 0.03f;
                if (scale < 1) scale = 1;
            }
        }

        Vector2 size = Game1.Instance.electrofied.MeasureString(text);
        // The anchor sits half the measured width right of screen centre, and the origin at the
        // text's right edge pins that edge there, so unscaled text is centred and scaling grows it
        // leftward.
        Vector2 right = new Vector2(Game1.Instance.ScreenWidth / 2 + size.X / 2,30);

        spriteBatch.Begin(SpriteBlendMode.AlphaBlend,SpriteSortMode.Deferred,SaveStateMode.None);
        Vector2 origin = new Vector2(size.X, 0);
        spriteBatch.DrawString(font, text, right,col , 0.0f, origin, scale, SpriteEffects.None,1.0f);
        spriteBatch.End();
    }
}
}
