/*
 * Builds a box of six outward-facing rectangles centred on pivotOffset and turned by orientation.
 * Clamping writes the sizes back into the fields, so a zero or negative value becomes 0.00001.
 */
using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Box : ProceduralMeshBase
    {

        public float width = 1f;
        public float height = 1f;
        public float length = 1f;

        protected override void BuildShape()
        {
            //check values
            width = Mathf.Clamp(width, 0.00001f, 10000f);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);

            Vector3 up = orientation * Vector3.up;
            Vector3 forward = orientation * Vector3.forward;
            Vector3 right = orientation * Vector3.right;

            //build faces: each rectangle faces directionA × directionB, or away from it when reversed
            AddCenteredRectangle(pivotOffset + up * height * 0.5f, forward, right, width, length, 1, 1, true, false, false);
            // Each bottom, back or left face repeats the in-plane directions of its opposite face
            // with the reversed flag set. Since forward × right is up, the top stays unreversed
            // and the bottom is flipped to face down.
            AddCenteredRectangle(pivotOffset - up * height * 0.5f, forward, right, width, length, 1, 1, true, false, true);
            AddCenteredRectangle(pivotOffset + forward * length * 0.5f, right, up, height, width, 1, 1, true, false, false);
            AddCenteredRectangle(pivotOffset - forward * length * 0.5f, right, up, height, width, 1, 1, true, false, true);
            AddCenteredRectangle(pivotOffset + right * width * 0.5f, up, forward, length, height, 1, 1, true, false, false);
            AddCenteredRectangle(pivotOffset - right * width * 0.5f, up, forward, length, height, 1, 1, true, false, true);
        }

    }
}
