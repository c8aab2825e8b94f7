// Stand-in for Path Creator's EndOfPathInstruction.
namespace PathCreation {
    public enum EndOfPathInstruction { Loop, Stop }
}
