/*
 * The two difficulty settings; a profile stores the chosen one by name.
 */
namespace game
{
    public enum Difficulty
    {
        Easy,
        Normal
    }
}
