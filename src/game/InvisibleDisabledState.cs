/*
 * On entry, hides the character by turning off all its renderers, then disables the character
 * component itself.
 */
using System;

namespace game
{
    public class InvisibleDisabledState : BaseState
    {
        public override Type Type => typeof(InvisibleDisabledState);

        private readonly CMovingCharacter _movingCharacter;

        public InvisibleDisabledState(CMovingCharacter movingCharacter)
        {
            _movingCharacter = movingCharacter;
        }

        public override void OnStateEnter()
        {
            _movingCharacter.IsVisible = false;
            _movingCharacter.enabled = false;
        }
    }
}
