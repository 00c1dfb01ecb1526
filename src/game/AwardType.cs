/*
 * Kinds of award; each name pairs a goal with an amount X, and some also with a level Y.
 */
namespace game
{
    public enum AwardType
    {
        FOOD_X,
        FOOD_X_ON_LEVEL_Y,
        GOLD_X,
        GOLD_X_ON_LEVEL_Y,
        MANA_X,
        MANA_X_ON_LEVEL_Y,
        WOOD_X,
        CUT_X_WOOD_LEVEL_Y,
        WORKERS_X,
        WORKERS_X_LEVEL_Y,
        X_CARD_GAMES,
        X_TOURNAMENTS,
        ALL_LEVELS,
        ALL_LEVELS_SILVER,
        ALL_LEVELS_GOLD,
        PUMPKIN_COACH
    }
}
