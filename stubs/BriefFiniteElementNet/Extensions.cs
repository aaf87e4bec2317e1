// Stand-in for BriefFiniteElementNet: its extension methods that src/ calls (on meshes and arrays,
// RebarCageBuilder.Solver, .Reinforcement, .SpacingMarkers).
namespace BriefFiniteElementNet
{
    public static class Extensions
    {
        // A reference test: an engine object counts as null here only when no object is referenced.
        public static bool IsNull(this object obj)
        {
            return ReferenceEquals(obj, null);
        }
    }
}
