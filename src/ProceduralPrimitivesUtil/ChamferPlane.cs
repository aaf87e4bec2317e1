using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class ChamferPlane : ProceduralMeshBase
    {

        public float width = 1f;
        public float length = 1f;
        public float chamfer = 0.1f;

        protected override void BuildShape()
        {
            //check values
            width = Mathf.Clamp(width, 0.00001f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);
            chamfer = Mathf.Clamp(chamfer, 0f, Mathf.Min(width, length) * 0.5f);

            // The outline goes round from forward toward right, as AddDisc's rim does, and closes
            // on its first point; x is along right and y along forward, in -1..1 for the UVs.
            float x = width * 0.5f;
            float y = length * 0.5f;
            Vector2[] outline = { new Vector2(x - chamfer, y), new Vector2(x, y - chamfer), new Vector2(x, chamfer - y), new Vector2(x - chamfer, -y),
                new Vector2(chamfer - x, -y), new Vector2(-x, chamfer - y), new Vector2(-x, y - chamfer), new Vector2(chamfer - x, y), new Vector2(x - chamfer, y) };
            Vector3[] rim = new Vector3[outline.Length];
            Vector2[] rimUvs = new Vector2[outline.Length];
            for (int i = 0; i < outline.Length; i++)
            {
                rim[i] = pivotOffset + orientation * new Vector3(outline[i].x, 0f, outline[i].y);
                rimUvs[i] = new Vector2(outline[i].x / x, outline[i].y / y);
            }

            //build plane, facing up
            AddRadialFan(rim, rimUvs, pivotOffset + Vector3.zero, orientation * Vector3.up, 1, Vector2.zero, Vector2.one);
        }

    }
}
