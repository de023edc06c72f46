namespace TALTALOR.RecipeManager.RecipeRepository.Stress
{
    /// <summary>One measured point of a stress recipe: the bow point before and after, and the stress.</summary>
    public class StressResult : BowResult
    {
        public double Pre_FS { get; set; }
        public double PreBow { get; set; }
        public double PreRadius { get; set; }
        public double PostBow { get; set; }
        public double PostRadius { get; set; }
        public double GlobalStress { get; set; }
        public double LocalStress { get; set; }
    }

    public class StressRecipe
    {
    }
}
