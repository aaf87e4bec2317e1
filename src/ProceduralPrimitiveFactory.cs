/*
 * Creates GameObjects that carry procedural mesh components. Both public methods start from the
 * private CreatePrimitive(), a Unity quad whose mesh is cleared and whose collider is destroyed,
 * so the object keeps its MeshFilter and MeshRenderer but has no geometry. CreatePrimitive(type)
 * names the object after the enum value and adds the matching component; a value with no case
 * returns the bare, named quad. CreateSourceHolder adds a ProceduralMeshFollower and passes it the
 * optional source.
 */
using ProceduralPrimitivesUtil;
using UnityEngine;

public static class ProceduralPrimitiveFactory
{
    public static GameObject CreateSourceHolder(ProceduralMeshBase _source= null)
	{
		GameObject _obj = CreatePrimitive();

		_obj.name = BarKeys.StringTable.itq();

		ProceduralMeshFollower _mesh = _obj.AddComponent<ProceduralMeshFollower>();
		_mesh.SetSourceAndApply(_source);
		return _obj;
	}

	public static GameObject CreatePrimitive(ProceduralPrimitiveType _type)
	{
		GameObject _obj = CreatePrimitive();
		// ToString gives the enum member's name, for example Box.
		_obj.name = _type.ToString();

		switch (_type)
		{
			case ProceduralPrimitiveType.Plane:
				// Qualified because UnityEngine also defines Plane, and with both namespaces
				// imported the short name would be ambiguous.
				_obj.AddComponent<ProceduralPrimitivesUtil.Plane>();
				break;
			case ProceduralPrimitiveType.Circle:
				_obj.AddComponent<Circle>();
				break;
			case ProceduralPrimitiveType.Ring:
				_obj.AddComponent<Ring>();
				break;
			case ProceduralPrimitiveType.Triangle:
				_obj.AddComponent<Triangle>();
				break;
			case ProceduralPrimitiveType.Trapezoid:
				_obj.AddComponent<Trapezoid>();
				break;
			case ProceduralPrimitiveType.ChamferPlane:
				_obj.AddComponent<ChamferPlane>();
				break;
			case ProceduralPrimitiveType.Capsule:
				_obj.AddComponent<Capsule>();
				break;
			case ProceduralPrimitiveType.Prism:
				_obj.AddComponent<Prism>();
				break;
			case ProceduralPrimitiveType.ChamferBox:
				_obj.AddComponent<ChamferBoxPrimitive>();
				break;
			case ProceduralPrimitiveType.ChamferCylinder:
				_obj.AddComponent<ChamferCylinder>();
				break;
			case ProceduralPrimitiveType.DoubleSphere:
				_obj.AddComponent<DoubleSphere>();
				break;
			case ProceduralPrimitiveType.Arrow:
				_obj.AddComponent<Arrow>();
				break;
			case ProceduralPrimitiveType.Box:
				_obj.AddComponent<Box>();
				break;
			case ProceduralPrimitiveType.Sphere:
				_obj.AddComponent<Sphere>();
				break;
			case ProceduralPrimitiveType.Cylinder:
				_obj.AddComponent<Cylinder>();
				break;
			case ProceduralPrimitiveType.Cone:
				_obj.AddComponent<Cone>();
				break;
			case ProceduralPrimitiveType.Tube:
				_obj.AddComponent<Tube>();
				break;
			case ProceduralPrimitiveType.RectTube:
				_obj.AddComponent<RectTube>();
				break;
			case ProceduralPrimitiveType.Torus:
				_obj.AddComponent<Torus>();
				break;
			case ProceduralPrimitiveType.Pyramid:
				_obj.AddComponent<Pyramid>();
				break;
		}
		return _obj;
	}

	/// <summary>
	/// The MeshRenderer and default material from GameObject.CreatePrimitive stay on the object;
	/// only the mesh reference and the collider are removed.
	/// </summary>
	static GameObject CreatePrimitive()
	{
		//get primitive object
		GameObject _obj = GameObject.CreatePrimitive(PrimitiveType.Quad);
		//drop its mesh and collider
		_obj.GetComponent<MeshFilter>().mesh = null;
		// DestroyImmediate removes the collider before this returns, in play mode and in the editor.
		Object.DestroyImmediate(_obj.GetComponent<Collider>());
		return _obj;
	}

}
