/*
 * Builds a hollow rectangular tube, height tall along up. For each of the four sides of the plan
 * outline it adds as quads an outer wall, an inner wall, and the top and bottom rims between them.
 * Corners are made in local space, then rotated by orientation and shifted by pivotOffset.
 */
using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class RectTube : ProceduralMeshBase
    {

        public float width = 1f;
        public float height = 1f;
        public float length = 1f;
        public float thickness = 0.1f;

        protected override void BuildShape()
        {
            //check values
            width = Mathf.Clamp(width, 0.00001f, 10000f);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);
            // Thickness is capped at half the smaller plan size so the inner outline never crosses
            // itself; height plays no part in the cap. For example, width 1, length 1 and
            // thickness 0.1 give inner half-sizes of 0.4.
            thickness = Mathf.Clamp(thickness, 0.00001f, Mathf.Min(width, length) * 0.5f);

            // Outer and inner outlines go round from back left over forward to right, as
            // Pyramid's base does; the inner one lies thickness in on both axes.
            float x = width * 0.5f;
            float z = length * 0.5f;
            float xi = x - thickness;
            float zi = z - thickness;
            Vector3[] outer = { new Vector3(-x, 0f, -z), new Vector3(-x, 0f, z), new Vector3(x, 0f, z), new Vector3(x, 0f, -z) };
            Vector3[] inner = { new Vector3(-xi, 0f, -zi), new Vector3(-xi, 0f, zi), new Vector3(xi, 0f, zi), new Vector3(xi, 0f, -zi) };
            Vector3 up = Vector3.up * height * 0.5f;
            for (int i = 0; i < 4; i++)
            {
                // This wraps to 0 after side 3, so the last side joins the fourth corner back to
                // the first.
                int j = (i + 1) % 4;
                Vector3 ob0 = pivotOffset + orientation * (outer[i] - up);
                Vector3 ob1 = pivotOffset + orientation * (outer[j] - up);
                Vector3 ot0 = pivotOffset + orientation * (outer[i] + up);
                Vector3 ot1 = pivotOffset + orientation * (outer[j] + up);
                Vector3 ib0 = pivotOffset + orientation * (inner[i] - up);
                Vector3 ib1 = pivotOffset + orientation * (inner[j] - up);
                Vector3 it0 = pivotOffset + orientation * (inner[i] + up);
                Vector3 it1 = pivotOffset + orientation * (inner[j] + up);

                //build outer wall, inner wall facing in, top and bottom rims
                AddQuadUv(ob0, ob1, ot1, ot0, Vector2.zero, Vector2.right, Vector2.one, Vector2.up);
                // The inner wall and the bottom rim list their corners in the opposite order to
                // the outer wall and the top rim, which reverses their winding.
                AddQuadUv(ib0, it0, it1, ib1, Vector2.zero, Vector2.up, Vector2.one, Vector2.right);
                AddQuadUv(ot0, ot1, it1, it0, Vector2.zero, Vector2.right, Vector2.one, Vector2.up);
                AddQuadUv(ob0, ib0, ib1, ob1, Vector2.zero, Vector2.up, Vector2.one, Vector2.right);
            }
        }

    }
}
