// Stand-in for Path Creator's PathSpace.
namespace PathCreation {
    public enum PathSpace { xyz }
}
