/*
 * Four difficulty levels in declared order, EASY (0) through REALLYHARD (3).
 */
namespace SoMAncientCave
{
    public enum DifficultyEnum
    {
        EASY, CASUAL, HARD, REALLYHARD
    }
}
