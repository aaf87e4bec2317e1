using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Cone : ProceduralMeshBase
    {

        public float radius1 = 0.5f;
        public float radius2 = 0f;
        public float height = 1f;
        public int sides = 24;

        protected override void BuildShape()
        {
            //check values: radius1 is the bottom, radius2 the top
            radius1 = Mathf.Clamp(radius1, 0f, 10000f);
            radius2 = Mathf.Clamp(radius2, 0f, 10000f);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            sides = Mathf.Clamp(sides, 3, 100);

            //build side, centred on the pivot along up
            AddCircularBandWithUv(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, height, radius1, radius2, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);

            //build caps: the upper one faces up and the lower one down; a zero radius adds none
            AddDisc(pivotOffset + orientation * new Vector3(0f, height * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius2, sides, 1, true, false, false);
            AddDisc(pivotOffset + orientation * new Vector3(0f, -height * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius1, sides, 1, true, false, true);
        }

    }
}
