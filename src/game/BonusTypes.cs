/*
 * BonusesController applies each effect whose type is active in the profile.
 */
namespace game
{
    public enum BonusTypes
    {
        NEGATIVE_EFFECTS_COOLDOWN_DOWN
    }
}
