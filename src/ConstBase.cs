/// <summary>
/// Names and formats that RebarCageBuilder shares between its pieces.
/// </summary>
public static class ConstBase
{
    // Date format of the result name in CombineToBuilding, the same as its twin RunSolver uses.
    public static readonly string dataBase = BarKeys.StringTable.ezy();
    // NullWaitIterator snaps the children of these two groups onto the FE triangles (op), so
    // FemModelRunner finds a column head and a mesh vertex at the same spot and joins them.
    public static readonly string pylon = BarKeys.StringTable.ColumnGroupName();
    public static readonly string slab = BarKeys.StringTable.PylonGroupName();
    public static readonly string op = BarKeys.StringTable.SlabTriangleName();
}
