namespace CardGame
{
    /// <summary>
    /// A scene object that reacts to the numpad Enter cheat key; GameController finds it in the loaded scene.
    /// </summary>
    public interface ICheat
    {
        void NumPadEnterCheat();
    }
}
