/*
 * Languages of a build, one value per language.
 */
namespace game
{
    public enum BuildLang
    {
        ENG,
        RUS,
        GER,
        KOR
    }
}
