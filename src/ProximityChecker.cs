/*
 * Provides distance tests and a nearest-point calculation for 3D points. It also offers a scan
 * that logs the positions of active objects of one prefix lying within one unit of any object
 * found by two beam prefixes. The scan gathers the beams first and then compares each candidate
 * against every beam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProximityChecker : MonoBehaviour
{
	public bool IsNear(Vector3 p1, Vector3 p2, float tolerance)
	{
		// The comparison is strict, so a distance exactly equal to tolerance counts as not near.
		return Vector3.Distance(p1, p2) < tolerance;
	}

	public static Vector3 ClosestPointOnSegment(Vector3 p1, Vector3 p2, Vector3 point)
    {
        var lineDirection = p2 - p1;
        var magnitude = lineDirection.magnitude;
        lineDirection.Normalize();

        var pointDirection = point - p1;
        var dot = Vector3.Dot(pointDirection, lineDirection);
        // Clamping to the segment length keeps the result between p1 and p2. For p1 (0,0,0), p2
        // (4,0,0) and point (6,3,0), dot 6 clamps to 4 and (4,0,0) is returned.
        dot = Mathf.Clamp(dot, 0f, magnitude);

        return p1 + lineDirection * dot;

    }

	public bool IsWithinRange(Vector3 p1, Vector3 p2, float tolerance)
	{
		return Vector3.Distance(p1, p2) < tolerance;
	}

	public void LogNearbyPrefixedObjects()
	{
		// find beams
		List<string> beamNames = new();
        List<GameObject> beams = new();

		GameObject[] activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in activeObjects)
		{
			if (gameObject.name.StartsWith(Global.PrefixOf_BeamX))
			{
				beamNames.Add(gameObject.name);
				beams.Add(gameObject);
			}
			if (gameObject.name.StartsWith(Global.PrefixOf_Beam))
			{
				beamNames.Add(gameObject.name);
				beams.Add(gameObject);
			}
		}

		List<string> cableIds = new();

		foreach (var name in beamNames)
		{
			if(name.Length > 17&& name.Substring(0, 18) == Global.PrefixOf_BeamX)
			{
				cableIds.Add(name.Substring(18));
			}

			if (name.Length > 12 && name.Substring(0, 13) == Global.PrefixOf_Beam)
			{
				cableIds.Add(name.Substring(13));
			}
		}


		cableIds.Distinct();
		beamNames.Distinct();

		// find items
        activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in activeObjects)
		{
			if (gameObject.name.StartsWith(Global.PrefixOf_MemberZ))
			{
				// An object near several beams is logged once per beam.
				foreach (var beam in beams)
				{
					if (IsWithinRange(gameObject.transform.position, beam.transform.position, 1.0f))
					{
						Debug.Log(gameObject.transform.position);
					}
				}
			}
		}
	}
}
