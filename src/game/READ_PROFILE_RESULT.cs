/*
 * Three outcomes a profile read can report: success, not found, damaged.
 */
namespace game
{
    public enum READ_PROFILE_RESULT
    {
        READ_SUCCESS,
        READ_NOT_FOUND,
        READ_DAMAGED
    }
}
