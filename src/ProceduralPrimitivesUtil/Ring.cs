using System;

namespace ProceduralPrimitivesUtil
{
    /// <summary>
    /// Added by ProceduralPrimitiveFactory for ProceduralPrimitiveType.Ring. No caller sets its shape
    /// yet, so its fields and its BuildShape are still to be written.
    /// </summary>
    public class Ring : ProceduralMeshBase
    {
        protected override void BuildShape()
        {
            throw new NotImplementedException();
        }
    }
}
