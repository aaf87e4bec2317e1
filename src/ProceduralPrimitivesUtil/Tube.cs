using System;

namespace ProceduralPrimitivesUtil
{
    /// <summary>
    /// Added by ProceduralPrimitiveFactory for ProceduralPrimitiveType.Tube. No caller sets its shape
    /// yet, so its fields and its BuildShape are still to be written.
    /// </summary>
    public class Tube : ProceduralMeshBase
    {
        protected override void BuildShape()
        {
            throw new NotImplementedException();
        }
    }
}
