/*
 * Builds one mesh from the meshes on the GameObjects in elements by appending their geometry to
 * the inherited Vertices, Normals, Triangles and Uvs lists. BuildShape skips this component's own
 * object, gathers MeshFilters from each element alone or from it and its children, and passes each
 * non-null shared mesh to CompileMesh. CompileMesh rotates, offsets and optionally transforms
 * copies of the mesh arrays, then shifts triangle indices past the vertices already collected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Combines the meshes of the target objects into a single mesh
/// </summary>
public class MeshCombiner2 : ProceduralMeshBase
{
    /// <summary>
    /// If true, the child meshes of the target objects are also included
    /// </summary>
    public bool includeChildren;

    /// <summary>
    /// Meshes already appended in the current build; it is null outside BuildShape, so CompileMesh
    /// must only be called from within it.
    /// </summary>
    private List<Mesh> m_meshes;   

    void CompileMesh(Mesh _mesh, Transform _target = null)
    {
        // Duplicates are found by mesh reference, so a mesh shared by several filters is added
        // once, at the first filter's transform.
        if (m_meshes.Contains(_mesh))
            return;

        m_meshes.Add(_mesh);
        Vector3[] _vertices = _mesh.vertices;
        Vector3[] _normals = _mesh.normals;
        int[] _triangles = _mesh.triangles;

        if (orientation != Quaternion.identity)
        {
            for (int i = 0; i < _vertices.Length; ++i)
                _vertices[i] = orientation * _vertices[i];

            for (int i = 0; i < _normals.Length; ++i)
                _normals[i] = orientation * _normals[i];
        }

        if (pivotOffset != Vector3.zero)
        {
            for (int i = 0; i < _vertices.Length; ++i)
                _vertices[i] += pivotOffset;
        }

        if (_target != null)
        {
            for (int i = 0; i < _vertices.Length; ++i)
            {
                //transform the mesh into target's space
                _vertices[i] = _target.TransformPoint(_vertices[i]);
            }
            for (int i = 0; i < _normals.Length; ++i)
            {
                // The transpose of worldToLocal is the inverse transpose of the object's matrix,
                // which keeps normals perpendicular under non-uniform scale; the Vector3 converts
                // with w = 0, so translation is ignored.
                _normals[i] = _target.worldToLocalMatrix.transpose * _normals[i];
            }
        }

        for (int i = 0; i < _triangles.Length; ++i)
        {
            // Must run before the AddRange calls: with 24 vertices already collected, this mesh's
            // index 0 becomes 24.
            _triangles[i] += Vertices.Count;
        }

        Vertices.AddRange(_vertices);
        Normals.AddRange(_normals);
        Triangles.AddRange(_triangles);

        Uvs.AddRange(_mesh.uv);
    }

    /// <summary>
    /// The target objects whose meshes are combined
    /// </summary>
    public List<GameObject> elements = new List<GameObject>();

    /// <summary>
    /// If true, applies the object's transform
    /// </summary>
    public bool applyTargetsTransform = true;

    protected override void BuildShape()
    {
        generatedMesh.name = BarKeys.StringTable.itl();
        m_meshes = new List<Mesh>();

        foreach (GameObject _element in elements)
        {
            if (_element != gameObject)
            {
                if (includeChildren)
                {
                    MeshFilter[] _filters = _element.GetComponentsInChildren<MeshFilter>();
                    foreach (MeshFilter _filter in _filters)
                    {
                        if (_filter.sharedMesh != null)
                        {
                            // applyTargetsTransform is read only in this branch; the single-filter
                            // branch passes null and keeps the mesh in its own local space.
                            if (applyTargetsTransform)
                            {
                                CompileMesh(_filter.sharedMesh, _filter.transform);
                            }
                            else
                            {
                                CompileMesh(_filter.sharedMesh);
                            }
                        }
                    }
                }
                else
                {
                    MeshFilter _filter = _element.GetComponent<MeshFilter>();
                    if (_filter != null)
                    {
                        if (_filter.sharedMesh != null)
                        {
                            CompileMesh(_filter.sharedMesh, null);
                        }
                    }
                }
            }
        }

        m_meshes = null;
    }
}
