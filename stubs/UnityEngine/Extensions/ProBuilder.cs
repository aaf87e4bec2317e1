// Stand-in for ProBuilder: the editable mesh component (UnityEngine.ProBuilder) and the mesh
// operation that builds a shape from a polygon (UnityEngine.ProBuilder.MeshOperations). Building
// the mesh is a later issue's work.
using System;
using System.Collections.Generic;

namespace UnityEngine.ProBuilder
{
    // Brings the filter and renderer its mesh is shown with, as the package's component does
    // (PlaneHoleEditor sets the renderer's material right after adding it).
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class ProBuilderMesh : MonoBehaviour
    {
    }

    // The outcome of a mesh operation.
    public sealed class ActionResult
    {
        public enum Status
        {
            Success,
            Failure,
            Canceled,
            NoChange,
        }

        public Status status { get; }
        public string notification { get; }

        public ActionResult(Status status, string notification)
        {
            this.status = status;
            this.notification = notification;
        }
    }
}

namespace UnityEngine.ProBuilder.MeshOperations
{
    public static class AppendElements
    {
        // Makes the mesh a prism: the polygon's points (in order, around its outline) as the base,
        // extruded by extrude along its normal, faces turned over with flipNormals.
        public static ActionResult CreateShapeFromPolygon(this ProBuilderMesh mesh, IList<Vector3> points, float extrude, bool flipNormals)
        {
            throw new NotImplementedException();
        }
    }
}
