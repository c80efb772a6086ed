/*
 * Holds the settings for one distortion effect: the model and its name, the world matrix, the
 * displacement scale, the technique and a blur flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Ixrero;

namespace Thrust 
{
    public class Distorter
    {
        public string ModelName = string.Empty;
        public Model Model;

        public float DistortionScale = 0.005f;
        public Matrix World = Matrix.Identity;
        public DistortionComponent.DistortionTechnique Technique = DistortionComponent.DistortionTechnique.ZeroDisplacement;
        public bool DistortionBlur = false;


        public override string ToString()
        {
            // Builds a label from the technique's friendly name and the model name in brackets,
            // adding ", Blurred" when blur is set.
            string s = DistortionComponent.GetDistortionTechniqueFriendlyName(Technique) + " (" + ModelName + ")";

            if (DistortionBlur)
            {
                s += ", Blurred";
            }
            return s;
        }
    }
}
