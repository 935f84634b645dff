using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// What the DistortionComponent distorts and how.
    /// </summary>
    public class Distorter
    {
        // The mesh that marks the distorted area, and where it stands. Kept for the level code:
        // with no custom shader the component distorts the whole screen and does not draw it.
        public Model Model;
        public string ModelName;
        public Matrix World = Matrix.Identity;

        public DistortionComponent.DistortionTechnique Technique = DistortionComponent.DistortionTechnique.HeatHaze;
        // Largest sideways shift, as a fraction of the screen width (0 = no distortion).
        public float DistortionScale;
        // Also blends in a half-shifted copy, which softens the waves.
        public bool DistortionBlur;
    }
}
