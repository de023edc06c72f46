/*
 * Holds one bow-recipe point as plain settable properties with no logic of its own. Seq is text,
 * not a number. StressResult derives from this class to add the pre and post bow, radius and
 * stress values.
 */
namespace TALTALOR.RecipeManager.RecipeRepository
{
    /// <summary>One measured point of a bow recipe.</summary>
    public class BowResult
    {
        public string Seq { get; set; }
        public double PointX { get; set; }
        public double PointY { get; set; }
        public double StageR { get; set; }
        public double StageRz { get; set; }
        public double StageCenterX { get; set; }
        public double StageCenterY { get; set; }
        public double StageX { get; set; }
        public double StageY { get; set; }
        public double FS { get; set; }
        public double ZFS { get; set; }
        public double FS_COR { get; set; }
        public double Bow { get; set; }
        public double Radius { get; set; }
        public double GOF { get; set; }
    }
}
