namespace game
{
    public enum E_PEOPLE_TYPE
    {
        E_NONE = 0,
        E_WORKER,
        E_MERCENARY,
        E_HERO,
        E_DOG,
        E_MILITIA,
        E_FARMER,
        E_WIFE,
        E_GREMLIN,
        E_GREMLIN_BIG,
        E_TIME,
        E_TIME_MANUAL,
        // The player's workers are pigs: the worker code names them both ways.
        E_PIG = E_WORKER
    }
}
