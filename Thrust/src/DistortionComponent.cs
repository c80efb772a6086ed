/*
 * Lists the distortion techniques and gives each a display name, falling back to the enum name for
 * any value that has no case.
 */
namespace Thrust
{
    public class DistortionComponent
    {
        public enum DistortionTechnique
        {
            ZeroDisplacement,
        }

        public static string GetDistortionTechniqueFriendlyName(DistortionTechnique technique)
        {
            switch (technique)
            {
                case DistortionTechnique.ZeroDisplacement: return "Zero Displacement";
                default: return technique.ToString();
            }
        }
    }
}
