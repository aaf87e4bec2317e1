using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Arrow : ProceduralMeshBase
    {

        public float length = 1f;
        public float shaftRadius = 0.05f;
        public float headRadius = 0.1f;
        public float headLength = 0.25f;
        public int sides = 16;

        protected override void BuildShape()
        {
            //check values: the arrow points up, its whole length centred on the pivot
            length = Mathf.Clamp(length, 0.00001f, 10000f);
            headLength = Mathf.Clamp(headLength, 0.00001f, length);
            shaftRadius = Mathf.Clamp(shaftRadius, 0.00001f, 10000f);
            headRadius = Mathf.Clamp(headRadius, shaftRadius, 10000f);
            sides = Mathf.Clamp(sides, 3, 100);

            Vector3 up = orientation * Vector3.up;
            Vector3 forward = orientation * Vector3.forward;
            Vector3 right = orientation * Vector3.right;
            float tail = -length * 0.5f;
            float neck = length * 0.5f - headLength;

            //build shaft and its end, facing down
            BuildTubeSection(pivotOffset + up * (tail + neck) * 0.5f, forward, right, neck - tail, shaftRadius, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);
            AddDisc(pivotOffset + up * tail, forward, right, shaftRadius, sides, 1, true, false, true);

            //build head: the ring under it faces down, the cone narrows to the tip
            AddFullDisc(pivotOffset + up * neck, forward, right, headRadius, shaftRadius, sides, 1, true, false, true);
            AddCircularBandWithUv(pivotOffset + up * (neck + headLength * 0.5f), forward, right, headLength, headRadius, 0f, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);
        }

    }
}
