/*
 * Builds a sphere mesh that can be sliced around its vertical axis and cut between two heights, by
 * appending parts through the base class's Add helpers. BuildShape first clamps the public
 * settings in place, then turns the cut fractions into polar angles that the shell, slice faces,
 * cap discs and sector cones all share, so their edges meet on the same rings. Each part is placed
 * by pivotOffset and rotated by orientation.
 */
using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Sphere : ProceduralMeshBase
    {

        public float radius = 0.5f;
        public int segments = 24;
        public bool sliceOn = false;
        public float sliceFrom = 0f;
        public float sliceTo = 360f;
        /// <summary>
        /// HemiSphere closes the cut with flat discs and SphericalSector closes it with cones to
        /// the centre; None adds neither.
        /// </summary>
        public SphereCutOption cutTpye = SphereCutOption.None;
        /// <summary>
        /// Fractions of the diameter measured up from the bottom pole, so 0.5 is the equator.
        /// </summary>
        public float cutFrom = 0f;
        public float cutTo = 1f;
        public bool realWorldMapSize = false;
        public bool generateMappingCoords = true;
        public Vector2 UVOffset = new Vector2(0f, 0f);
        public Vector2 UVTiling = new Vector2(1f, 1f);
        public bool flipNormals = false;
        public bool smooth = true;

        protected override void BuildShape()
        {
            generatedMesh.name = "Sphere";

            //check values
            radius = Mathf.Clamp(radius, 0.00001f, 10000f);
            // Later counts use integer halves and quarters, so at the minimum of 4 the sector
            // cones get 4 / 4 = 1 ring.
            segments = Mathf.Clamp(segments, 4, 100);
            sliceFrom = Mathf.Clamp(sliceFrom, 0f, 360f);
            // The upper ends are clamped to at least the lower ends, so neither range can be
            // inverted.
            sliceTo = Mathf.Clamp(sliceTo, sliceFrom, 360f);
            cutFrom = Mathf.Clamp01(cutFrom);
            cutTo = Mathf.Clamp(cutTo, cutFrom, 1f);

            // Maps a height fraction to a polar angle from the bottom pole. For example, cutFrom
            // 0.25 gives acos(-0.5) = 2π/3, so the angle is π/3; 0 gives 0 and 1 gives π.
            float cutByRad = Mathf.PI - Mathf.Acos((cutFrom - 0.5f) * 2f);
            float cutByRadTo = Mathf.PI - Mathf.Acos((cutTo - 0.5f) * 2f);
            bool useHemiSphere = cutTpye == SphereCutOption.HemiSphere;
            bool useSphericalSector = cutTpye == SphereCutOption.SphericalSector;

            //build sphcere
            AddRevolvedSurface(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, radius, segments, segments / 2, sliceOn, sliceFrom, sliceTo, useHemiSphere || useSphericalSector, cutByRad, cutByRadTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, flipNormals, smooth);

            //build slices
            if (sliceOn)
            {
                // The angle runs from +Z toward +X, so 90° points along +X; the length is dropped
                // by normalized below.
                Vector3 sliceFromDir = new Vector3(Mathf.Sin(sliceFrom * Mathf.Deg2Rad), 0f, Mathf.Cos(sliceFrom * Mathf.Deg2Rad)) * radius * 0.5f;
                Vector3 sliceToDir = new Vector3(Mathf.Sin(sliceTo * Mathf.Deg2Rad), 0f, Mathf.Cos(sliceTo * Mathf.Deg2Rad)) * radius * 0.5f;

                AddPie(pivotOffset + Vector3.zero, orientation * Vector3.up, orientation * sliceFromDir.normalized, radius, segments / 2, 2, useHemiSphere || useSphericalSector, cutByRad, cutByRadTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, flipNormals, useSphericalSector);
                // Negated U tiling and inverted normals make this face point the other way from
                // the first slice face, with mirrored texture.
                AddPie(pivotOffset + Vector3.zero, orientation * Vector3.up, orientation * sliceToDir.normalized, radius, segments / 2, 2, useHemiSphere || useSphericalSector, cutByRad, cutByRadTo, generateMappingCoords, realWorldMapSize, UVOffset, new Vector2(-UVTiling.x, UVTiling.y), !flipNormals, useSphericalSector);
            }

            // x is the ring radius and y the height as multiples of radius; π/3 gives (0.866,
            // -0.5), which is a quarter of the way up the diameter.
            Vector2 cutPoint1 = new Vector2(Mathf.Sin(cutByRad), -Mathf.Cos(cutByRad));
            Vector2 cutPoint2 = new Vector2(Mathf.Sin(cutByRadTo), -Mathf.Cos(cutByRadTo));

            //build hemisphere
            if (useHemiSphere)
            {
                // The lower disc gets the opposite normal flag from the upper one, so the two caps
                // face opposite ways.
                AddDisc(pivotOffset + orientation * new Vector3(0f, cutPoint1.y * radius, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius * cutPoint1.x, segments, 2, sliceOn, sliceFrom, sliceTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, !flipNormals);
                AddDisc(pivotOffset + orientation * new Vector3(0f, cutPoint2.y * radius, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius * cutPoint2.x, segments, 2, sliceOn, sliceFrom, sliceTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, flipNormals);
            }
            //build sphere sector
            if (useSphericalSector)
            {
                float height1 = cutPoint1.y * radius;
                float height2 = cutPoint2.y * radius;

                // height1 is positive only above the equator; the band always gets a positive
                // height, and the radii are swapped so its zero-radius end sits at the centre.
                if (cutFrom > 0.5f)
                    AddCircularBandWithUv(pivotOffset + orientation * new Vector3(0f, height1 * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, height1, 0f, radius * cutPoint1.x, segments, segments / 4, sliceOn, sliceFrom, sliceTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, flipNormals, smooth);
                else
                    AddCircularBandWithUv(pivotOffset + orientation * new Vector3(0f, height1 * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, -height1, radius * cutPoint1.x, 0f, segments, segments / 4, sliceOn, sliceFrom, sliceTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, !flipNormals, smooth);

                // Same choice for the upper cone, with normal flags opposite to the lower cone on
                // each branch.
                if (cutTo > 0.5f)
                    AddCircularBandWithUv(pivotOffset + orientation * new Vector3(0f, height2 * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, height2, 0f, radius * cutPoint2.x, segments, segments / 4, sliceOn, sliceFrom, sliceTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, !flipNormals, smooth);
                else
                    AddCircularBandWithUv(pivotOffset + orientation * new Vector3(0f, height2 * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, -height2, radius * cutPoint2.x, 0f, segments, segments / 4, sliceOn, sliceFrom, sliceTo, generateMappingCoords, realWorldMapSize, UVOffset, UVTiling, flipNormals, smooth);

            }

        }

    }
}
