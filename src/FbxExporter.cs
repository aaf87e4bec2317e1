using System;
using UnityEngine;

/// <summary>
/// Writes a scene object and its children to an FBX file (FbxExportMenu). What the two flags
/// choose is not fixed by the callers, which pass false for both.
/// </summary>
public static class FbxExporter
{
    public static void cdq(GameObject obj, string path, bool flag1, bool flag2)
    {
        throw new NotImplementedException();
    }
}
