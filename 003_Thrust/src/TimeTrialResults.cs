using Microsoft.Xna.Framework;

namespace Thrust
{
    public class TimeTrialResults : IMenuScreen
    {
        protected override void DrawInternal()
        {
        }

        protected override Game1.MenuState UpdateInternal(GameTime gameTime)
        {
            return Game1.MenuState.MenuState_None;
        }
    }
}
