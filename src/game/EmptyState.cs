/*
 * Declares only its Type; serves as a placeholder state with no behaviour.
 */
using System;

namespace game
{
    public class EmptyState : BaseState
    {
        public override Type Type => typeof(EmptyState);
    }
}
