/*
 * Menu text colours shared by the menu screens: plain entries and headings.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Thrust
{
    public static class GameConstants
    {
        public static readonly Color BUTTON_UNSELECTED = Color.White;
        public static readonly Color BUTTON_TITLE = Color.Orange;
    }
}
