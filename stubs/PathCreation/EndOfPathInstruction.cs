// Stand-in for PathCreation.EndOfPathInstruction (Path Creator asset).
namespace PathCreation
{
    public enum EndOfPathInstruction { Loop, Reverse, Stop }
}
