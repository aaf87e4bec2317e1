/*
 * Creates and removes groups of scene objects that are selected by name prefix. Each Build method
 * gathers the world positions of active objects whose names start with a table key, taking them in
 * instance-ID order. It then draws a closed loop through them under a freshly created container:
 * one child object with a two-point LineRenderer per consecutive pair, plus a segment from the
 * last point back to the first. Each Clear method destroys every active object whose name starts
 * with its key. Destroying a loop's container also removes its segments. No state is kept between
 * calls, so repeated Build calls add further loops rather than replacing earlier ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineDrawer : MonoBehaviour
{
	public void ClearPrefixGroupOne()
	{
		// FindObjectsByType returns a snapshot array of active objects only, and Destroy takes
		// effect at the end of the frame, so destroying inside this loop does not disturb the
		// iteration.
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.k()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void BuildClosedLoopA()
	{
		// The container is created before any matching is done, so an empty container is still
		// left in the scene when no object carries the point prefix.
		GameObject gameObject = new GameObject(BarKeys.StringTable.l());
		List<Vector3> list = new List<Vector3>();
		// Instance-ID order decides which points become neighbours, and therefore the shape of the
		// loop.
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject2 in array)
		{
			if (gameObject2.name.StartsWith(BarKeys.StringTable.m()))
			{
				list.Add(gameObject2.transform.position);
			}
		}
		// For points P0, P1, P2 this draws P0 to P1, P1 to P2 and P2 to P0. With a single point,
		// the only pass takes the closing case and draws a zero-length segment from P0 to itself.
		// With no points, the loop never runs.
		for (int j = 0; j < list.Count; j++)
		{
			// For every j exactly one of the two branches below applies, so these defaults are
			// always overwritten before use.
			Vector3 start = default(Vector3);
			Vector3 end = default(Vector3);
			if (j < list.Count - 1)
			{
				start = list[j];
				end = list[j + 1];
			}
			if (j == list.Count - 1)
			{
				start = list[j];
				end = list[0];
			}
			GameObject obj = new GameObject
			{
				name = BarKeys.StringTable.n(),
				transform = 
				{
					position = start
				}
			};
			obj.AddComponent<LineRenderer>();
			LineRenderer component = obj.GetComponent<LineRenderer>();
			component.startWidth = -956f;
			component.endWidth = 2413f;
			// Each segment gets its own new Material, built from a shader looked up by name.
			component.material = new Material(Shader.Find(BarKeys.StringTable.o()));
			component.material.color = new Color(-3560f, 135f, -4866f, 6939f);
			component.SetPosition(0, start);
			component.SetPosition(1, end);
			// Parenting each segment under the container lets one Destroy of the container remove
			// the whole loop.
			component.transform.SetParent(gameObject.transform);
		}
	}

	public void ClearPrefixGroupTwo()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.p()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void ClearPrefixGroupThree()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.q()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void ClearPrefixGroupFour()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.r()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void ClearPrefixGroupFive()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.s()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void ClearPrefixGroupSix()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.t()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void ClearPrefixGroupSeven()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.u()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	public void ClearPrefixGroupEight()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.v()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Uses the same closed-loop construction as BuildClosedLoopA, but with its own keys and fixed
	/// red styling.
	/// </summary>
	public void BuildRedLoopLines()
	{
		GameObject gameObject = new GameObject(BarKeys.StringTable.w());
		List<Vector3> list = new List<Vector3>();
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject2 in array)
		{
			if (gameObject2.name.StartsWith(BarKeys.StringTable.x()))
			{
				list.Add(gameObject2.transform.position);
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			Vector3 start = default(Vector3);
			Vector3 end = default(Vector3);
			if (j < list.Count - 1)
			{
				start = list[j];
				end = list[j + 1];
			}
			if (j == list.Count - 1)
			{
				start = list[j];
				end = list[0];
			}
			// Segments are named with the same key that ClearPrefixGroupSeven matches, so that
			// method removes these segments one by one while leaving the empty container.
			GameObject obj = new GameObject
			{
				name = BarKeys.StringTable.u(),
				transform = 
				{
					position = start
				}
			};
			obj.AddComponent<LineRenderer>();
			LineRenderer component = obj.GetComponent<LineRenderer>();
			// Both ends are 0.2 units wide, giving a uniform line, and the colour is pure red with
			// alpha 0.7.
			component.startWidth = 0.2f;
			component.endWidth = 0.2f;
			component.material = new Material(Shader.Find(BarKeys.StringTable.y()));
			component.material.color = new Color(1f, 0f, 0f, 0.7f);
			component.SetPosition(0, start);
			component.SetPosition(1, end);
			component.transform.SetParent(gameObject.transform);
		}
	}

	public void ClearPrefixGroupNine()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			if (gameObject.name.StartsWith(BarKeys.StringTable.z()))
			{
				Object.Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Follows the same loop construction as BuildClosedLoopA, with separate keys for container,
	/// points, segment names and shader.
	/// </summary>
	public void BuildLoopLinesB()
	{
		GameObject gameObject = new GameObject(BarKeys.StringTable.ba());
		List<Vector3> list = new List<Vector3>();
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject2 in array)
		{
			if (gameObject2.name.StartsWith(BarKeys.StringTable.bb()))
			{
				list.Add(gameObject2.transform.position);
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			Vector3 start = default(Vector3);
			Vector3 end = default(Vector3);
			if (j < list.Count - 1)
			{
				start = list[j];
				end = list[j + 1];
			}
			if (j == list.Count - 1)
			{
				start = list[j];
				end = list[0];
			}
			GameObject obj = new GameObject
			{
				name = BarKeys.StringTable.bc(),
				transform = 
				{
					position = start
				}
			};
			obj.AddComponent<LineRenderer>();
			LineRenderer component = obj.GetComponent<LineRenderer>();
			component.startWidth = 2630f;
			component.endWidth = 1351f;
			component.material = new Material(Shader.Find(BarKeys.StringTable.bd()));
			component.material.color = new Color(371f, -8695f, 5458f, -2905f);
			component.SetPosition(0, start);
			component.SetPosition(1, end);
			component.transform.SetParent(gameObject.transform);
		}
	}

	/// <summary>
	/// Follows the same loop construction, with its own set of keys for container, points, segment
	/// names and shader.
	/// </summary>
	public void BuildLoopLinesC()
	{
		GameObject gameObject = new GameObject(BarKeys.StringTable.be());
		List<Vector3> list = new List<Vector3>();
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject2 in array)
		{
			if (gameObject2.name.StartsWith(BarKeys.StringTable.bf()))
			{
				list.Add(gameObject2.transform.position);
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			Vector3 start = default(Vector3);
			Vector3 end = default(Vector3);
			if (j < list.Count - 1)
			{
				start = list[j];
				end = list[j + 1];
			}
			if (j == list.Count - 1)
			{
				start = list[j];
				end = list[0];
			}
			GameObject obj = new GameObject
			{
				name = BarKeys.StringTable.bg(),
				transform = 
				{
					position = start
				}
			};
			obj.AddComponent<LineRenderer>();
			LineRenderer component = obj.GetComponent<LineRenderer>();
			component.startWidth = -1461f;
			component.endWidth = -7844f;
			component.material = new Material(Shader.Find(BarKeys.StringTable.bh()));
			component.material.color = new Color(-5297f, 9852f, 689f, -6195f);
			component.SetPosition(0, start);
			component.SetPosition(1, end);
			component.transform.SetParent(gameObject.transform);
		}
	}

	public void ClearPrefixGroupTen()
	{
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in array)
		{
			// This prefix is the name given to the container in BuildRedLoopLines, so it removes
			// that container and every segment parented under it.
			if (gameObject.name.StartsWith(BarKeys.StringTable.w()))
			{
				Object.Destroy(gameObject);
			}
		}
	}
}
