/*
 * Draws models with a single fixed camera. For each mesh, every effect is treated as a BasicEffect
 * and gets default lighting, the given world matrix and the shared view and projection before the
 * mesh draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Thrust
{
    public static class DrawUtils
    {
        // the camera looks down on the play field from in front of the screen
        public static readonly Matrix View = Matrix.CreateLookAt(new Vector3(0, 0, 1000), Vector3.Zero, Vector3.Up);
        /// <summary>
        /// A 45-degree field of view at a 1280:720 aspect ratio, with depth from 1 to 10000, which
        /// puts the origin (1000 units from the camera) well inside the visible range.
        /// </summary>
        public static readonly Matrix Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1280f / 720f, 1, 10000);

        public static void DrawModel(Model model, Matrix world)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = world;
                    effect.View = View;
                    effect.Projection = Projection;
                }
                mesh.Draw();
            }
        }
    }
}
