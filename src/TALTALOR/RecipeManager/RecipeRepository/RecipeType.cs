/*
 * The kinds of recipe: film, bow or stress.
 */
namespace TALTALOR.RecipeManager.RecipeRepository
{
    public enum RecipeType
    {
        Film,
        Bow,
        Stress
    }
}
