/*
 * Builds a box with bevelled edges from six face rectangles shrunk by the chamfer on each side,
 * twelve edge quads joining neighbouring faces and eight corner triangles, all around pivotOffset
 * and turned by orientation. The chamfer is clamped to half the smallest size, so at most the
 * faces across that size shrink to nothing. At zero chamfer the edge quads and corner triangles
 * have no area.
 */
using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class ChamferBoxPrimitive : ProceduralMeshBase
    {

        public float width = 1f;
        public float height = 1f;
        public float length = 1f;
        public float chamfer = 0.1f;

        protected override void BuildShape()
        {
            //check values
            width = Mathf.Clamp(width, 0.00001f, 10000f);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);
            chamfer = Mathf.Clamp(chamfer, 0f, Mathf.Min(width, Mathf.Min(height, length)) * 0.5f);

            Vector3 up = orientation * Vector3.up;
            Vector3 forward = orientation * Vector3.forward;
            Vector3 right = orientation * Vector3.right;

            //build faces, as Box does, each chamfer smaller on every side
            AddCenteredRectangle(pivotOffset + up * height * 0.5f, forward, right, width - chamfer * 2f, length - chamfer * 2f, 1, 1, true, false, false);
            AddCenteredRectangle(pivotOffset - up * height * 0.5f, forward, right, width - chamfer * 2f, length - chamfer * 2f, 1, 1, true, false, true);
            AddCenteredRectangle(pivotOffset + forward * length * 0.5f, right, up, height - chamfer * 2f, width - chamfer * 2f, 1, 1, true, false, false);
            AddCenteredRectangle(pivotOffset - forward * length * 0.5f, right, up, height - chamfer * 2f, width - chamfer * 2f, 1, 1, true, false, true);
            AddCenteredRectangle(pivotOffset + right * width * 0.5f, up, forward, length - chamfer * 2f, height - chamfer * 2f, 1, 1, true, false, false);
            AddCenteredRectangle(pivotOffset - right * width * 0.5f, up, forward, length - chamfer * 2f, height - chamfer * 2f, 1, 1, true, false, true);

            Vector3 half = new Vector3(width, height, length) * 0.5f;
            // inner is where each face stops: a unit box with chamfer 0.1 gives half 0.5 and inner
            // 0.4 on every axis.
            Vector3 inner = half - Vector3.one * chamfer;

            //build edges: along each axis a, between the faces of the next two axes b and d at
            //signs sb and sd; mirrored once they wind the other way
            for (int a = 0; a < 3; a++)
            {
                // b and d are the other two axes in cyclic order: x gives y and z, y gives z and
                // x, and z gives x and y.
                int b = (a + 1) % 3;
                int d = (a + 2) % 3;
                for (int k = 0; k < 4; k++)
                {
                    float sb = k % 2 == 0 ? 1f : -1f;
                    float sd = k / 2 == 0 ? 1f : -1f;
                    Vector3 onB = Vector3.zero, onD = Vector3.zero;
                    // onB sits on the edge of the b face and onD on the edge of the d face. For a
                    // = 0 and k = 0 in the unit box they are (0, 0.5, 0.4) and (0, 0.4, 0.5), and
                    // along stretches the quad to ±0.4 in x.
                    onB[b] = sb * half[b];
                    onB[d] = sd * inner[d];
                    onD[b] = sb * inner[b];
                    onD[d] = sd * half[d];
                    Vector3 along = Vector3.zero;
                    along[a] = inner[a];
                    Vector3 b0 = pivotOffset + orientation * (onB - along);
                    Vector3 b1 = pivotOffset + orientation * (onB + along);
                    Vector3 d0 = pivotOffset + orientation * (onD - along);
                    Vector3 d1 = pivotOffset + orientation * (onD + along);
                    if (sb * sd > 0f)
                        AddQuadUv(b0, d0, d1, b1, Vector2.zero, Vector2.up, Vector2.one, Vector2.right);
                    else
                        AddQuadUv(b0, b1, d1, d0, Vector2.zero, Vector2.right, Vector2.one, Vector2.up);
                }
            }

            //build corners: one triangle between the three faces at each corner
            for (int k = 0; k < 8; k++)
            {
                // The three bits of k pick the signs of x, y and z, so k = 0 is the (+, +, +)
                // corner and k = 7 the (-, -, -) one.
                Vector3 s = new Vector3(k % 2 == 0 ? 1f : -1f, k / 2 % 2 == 0 ? 1f : -1f, k / 4 == 0 ? 1f : -1f);
                Vector3 px = pivotOffset + orientation * Vector3.Scale(s, new Vector3(half.x, inner.y, inner.z));
                Vector3 py = pivotOffset + orientation * Vector3.Scale(s, new Vector3(inner.x, half.y, inner.z));
                Vector3 pz = pivotOffset + orientation * Vector3.Scale(s, new Vector3(inner.x, inner.y, half.z));
                // An odd count of negative signs mirrors the corner, so py and pz swap places to
                // keep the triangle facing out.
                if (s.x * s.y * s.z > 0f)
                    AddTriangleTextured(px, py, pz, Vector2.zero, Vector2.right, Vector2.up);
                else
                    AddTriangleTextured(px, pz, py, Vector2.zero, Vector2.up, Vector2.right);
            }
        }

    }
}
