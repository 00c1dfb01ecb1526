namespace tournament
{
    /// <summary>
    /// The mouse buttons a hint shows.
    /// </summary>
    public enum MouseClick
    {
        none,
        left,
        right,
        both
    }
}
