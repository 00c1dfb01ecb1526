/*
 * HitPanelControl writes each value except TARGETING into the tournament controller's LastHit.
 */
namespace tournament
{
    public enum HitMenuState
    {
        TARGETING,
        MISS,
        HIT_SHILD,
        HIT_BODY,
        HIT_HEAD,
        HIT_HEAD_THROUGH_SHILD
    }
}
