/*
 * Builds a closed cylinder with bevelled rims: a straight wall, two bands that step the radius in
 * by chamfer, and two flat caps at the reduced radius. All five pieces share the orientation axes
 * and pivotOffset, and the chamfer clamp ties their sizes together so that they meet.
 */
using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class ChamferCylinder : ProceduralMeshBase
    {

        public float radius = 0.5f;
        public float height = 1f;
        public float chamfer = 0.1f;
        public int sides = 24;

        protected override void BuildShape()
        {
            //check values
            radius = Mathf.Clamp(radius, 0.00001f, 10000f);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            // This uses the radius and height already clamped above, so the wall height and the
            // cap radius below never go negative. For example, radius 0.5, height 1 and chamfer
            // 0.1 give a wall 0.8 tall, bands from 0.4 to 0.5 up and down, and caps of radius 0.4.
            chamfer = Mathf.Clamp(chamfer, 0f, Mathf.Min(radius, height * 0.5f));
            sides = Mathf.Clamp(sides, 3, 100);

            Vector3 up = orientation * Vector3.up;
            Vector3 forward = orientation * Vector3.forward;
            Vector3 right = orientation * Vector3.right;
            float half = height * 0.5f;

            //build wall between the chamfers
            BuildTubeSection(pivotOffset + Vector3.zero, forward, right, height - chamfer * 2f, radius, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);

            //build chamfers: each narrows from the wall to its cap
            AddCircularBand(pivotOffset + up * (half - chamfer), pivotOffset + up * half, forward, right, chamfer, radius, radius - chamfer, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);
            AddCircularBand(pivotOffset - up * half, pivotOffset - up * (half - chamfer), forward, right, chamfer, radius - chamfer, radius, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);

            //build caps: the upper one faces up and the lower one down
            AddDisc(pivotOffset + up * half, forward, right, radius - chamfer, sides, 1, true, false, false);
            AddDisc(pivotOffset - up * half, forward, right, radius - chamfer, sides, 1, true, false, true);
        }

    }
}
