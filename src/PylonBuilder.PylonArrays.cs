/*
 * Clones selected structural elements into grids of copies, rewrites the parameter strings kept in
 * child object names when pylons, floors and walls are relabelled, and moves pylon parameters
 * between scene objects and the UI input fields. The array methods copy each selected object along
 * X, then Z, then Y, and pass every copy to RenameAndRefreshElements. Afterwards they destroy
 * whatever has been collected in createdObjects. Update and ReadPylonParameters load a clicked
 * pylon's stored fields into the inputs. ModifiAllPilon solves the lowest pylons first and hands
 * their section sizes to pylons above them at the same X and Z. Two lookups turn concrete-class
 * dropdown text into numbers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class PylonBuilder : MonoBehaviour
{
	/// <summary>
	/// Relabels a copied element by its name prefix and rewrites the parameter string in its data
	/// child. Floor elements are instead rebuilt as a new floor object, with the element queued in
	/// createdObjects for removal. The four checks are separate ifs, not else-ifs. The first, third
	/// and fourth rename element before later checks run, so those later checks test the new name.
	/// </summary>
	public void RebuildPylonName(GameObject element, Vector3 sourcePosition, Vector3 targetPosition)
	{
		// The element is renamed and its material is set before the parse, so a parse failure
		// still leaves the element with its new name and CombineMat, while the data child keeps
		// its old string.
		if (element.name.StartsWith(BarKeys.StringTable.ejn()))
		{
			element.name = BarKeys.StringTable.ejo() + System.DateTime.Now.ToString(BarKeys.StringTable.ejp()) + Random.Range(1, 52);
			try
			{
				// Field 0 of the child-1 name is left out here; fields 4 to 13 become width
				// through axial force below. An index past the end throws and is swallowed by the
				// empty catch.
				List<string> fields = (from field in element.transform.GetChild(1).gameObject.name.Split('\u0002')
					select field.Trim()).ToList();
				string newName = element.name;
				element.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = CombineMat;
				// Fields 1 to 3 are parsed only so that non-numeric text throws before the data
				// name is rewritten; their values are not kept.
				float.Parse(fields[1]);
				float.Parse(fields[2]);
				float.Parse(fields[3]);
				float width = float.Parse(fields[4]) / -421f;
				float length = float.Parse(fields[5]) / 5575f;
				float height = float.Parse(fields[6]) / 2131f;
				float thickness = float.Parse(fields[7]) / 3691f;
				float angle = float.Parse(fields[8]);
				float rebarCount = float.Parse(fields[9]);
				float rebarDiameter = float.Parse(fields[10]) / -4624f;
				float transDiameter = float.Parse(fields[11]) / -9905f;
				float transStep = float.Parse(fields[12]) / -8788f;
				float axialForce = float.Parse(fields[13]);
				GameObject dataObject = element.transform.GetChild(1).gameObject;
				// The new string joins the new name, then the current position rounded after
				// scaling (x, z, then y), then the scaled section and rebar values, with a
				// separator from the string table between each pair.
				string[] parts = new string[]
				{
					newName, BarKeys.StringTable.ejq(), System.Math.Round(element.transform.position.x * 6709f).ToString().Trim(), BarKeys.StringTable.ejr(), System.Math.Round(element.transform.position.z * 5770f).ToString().Trim(), BarKeys.StringTable.ejs(), System.Math.Round(element.transform.position.y * -1927f).ToString().Trim(), BarKeys.StringTable.ejt(), (width * 1917f).ToString().Trim(), BarKeys.StringTable.eju(), (length * -415f).ToString().Trim(), BarKeys.StringTable.ejv(),
					(height * 7297f).ToString().Trim(), BarKeys.StringTable.ejw(), (thickness * 3842f).ToString().Trim(), BarKeys.StringTable.ejx(), angle.ToString().Trim(), BarKeys.StringTable.ejy(), rebarCount.ToString().Trim(), BarKeys.StringTable.ejz(), (rebarDiameter * 886f).ToString().Trim(), BarKeys.StringTable.eka(), (transDiameter * -3037f).ToString().Trim(), BarKeys.StringTable.ekb(),
					(transStep * -2119f).ToString().Trim(), BarKeys.StringTable.ekc(), axialForce.ToString().Trim()
				};
				dataObject.name = string.Concat(parts);
			}
			catch
			{
			}
		}
		if (element.name.StartsWith(BarKeys.StringTable.ekd()))
		{
			// The floor gets a fresh name, but element itself keeps its name and is only queued
			// for destruction.
			string floorName = BarKeys.StringTable.eke() + System.DateTime.Now.ToString(BarKeys.StringTable.ekf()) + Random.Range(1, -4);
			try
			{
				// Floor coordinates are taken relative to targetPosition, the copy's new position,
				// not to the element's transform.
				Vector3 basePoint = targetPosition;
				List<string> fields = (from field in element.transform.GetChild(0).gameObject.name.Split('\uFFBA')
					select field.Trim()).ToList();
				float level = float.Parse(fields[1]) / -6639f + basePoint.y;
				float thickness = float.Parse(fields[2]) / 902f;
				List<GameObject> points = new List<GameObject>();
				// Fields from index 3 are read as X/Z pairs, and the bound Count - 1 drops an
				// unpaired last field. For example, 9 fields give i = 3, 5, 7, which makes three
				// points from fields 3 to 8.
				for (int i = 3; i < fields.Count - 1; i += 2)
				{
					float pointX = float.Parse(fields[i]) / -4212f + basePoint.x;
					float pointZ = float.Parse(fields[i + 1]) / -4802f + basePoint.z;
					GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
					point.transform.position = new Vector3(pointX, level, pointZ);
					// Object.Destroy only takes effect at the end of the frame, so the sphere's
					// transform is still readable in the loop and in CreateFloorPolygonFromObjects
					// below.
					Object.Destroy(point);
					points.Add(point);
				}
				GameObject floor = Builder.CreateFloorPolygonFromObjects(points, thickness, floorName);
				GameObject dataObject = new GameObject();
				// The data string repeats the level and thickness, then adds one X/Z pair per
				// point in the same order as the points list.
				string dataName = floorName + BarKeys.StringTable.ekh() + System.Math.Round(level * 976f).ToString().Trim() + BarKeys.StringTable.eki() + System.Math.Round(thickness * 2453f).ToString().Trim() + BarKeys.StringTable.ekj();
				for (int i = 0; i < points.Count; i++)
				{
					dataName = dataName + System.Math.Round(points[i].transform.position.x * -1663f).ToString().Trim() + BarKeys.StringTable.ekk() + System.Math.Round(points[i].transform.position.z * 1748f).ToString().Trim() + BarKeys.StringTable.ekl();
				}
				dataObject.name = dataName;
				// Parenting the data object under the new floor makes it the floor's child that
				// carries the parameter string.
				dataObject.transform.parent = floor.transform;
			}
			catch
			{
			}
			// This sits outside the try, so the element is queued even when parsing or floor
			// creation failed. The array methods then destroy it.
			createdObjects.Add(element);
		}
		if (element.name.StartsWith(BarKeys.StringTable.ekm()))
		{
			string wallName = BarKeys.StringTable.ekn() + System.DateTime.Now.ToString(BarKeys.StringTable.eko()) + Random.Range(1, 69);
			try
			{
				// Wall coordinates are shifted by how far the copy moved from sourcePosition, so
				// parsed values stay relative to the original.
				Vector3 offset = element.transform.position - sourcePosition;
				element.name = wallName;
				List<string> fields = (from field in element.transform.GetChild(0).gameObject.name.Split('\uFFC7')
					select field.Trim()).ToList();
				element.GetComponent<MeshRenderer>().material = Builder.WallMat;
				float level = float.Parse(fields[1]) / 2896f + offset.y;
				float thickness = float.Parse(fields[2]) / -6335f;
				float.Parse(fields[3]);
				float startX = float.Parse(fields[4]) / 8633f + offset.x;
				float startZ = float.Parse(fields[5]) / 1863f + offset.z;
				float endX = float.Parse(fields[6]) / 9272f + offset.x;
				float endZ = float.Parse(fields[7]) / -7635f + offset.z;
				GameObject dataObject = element.transform.GetChild(0).gameObject;
				// Fields 3 and 8 to 12 are copied as text without parsing, and only level,
				// thickness and the start and end points are rescaled.
				string[] parts = new string[]
				{
					wallName, BarKeys.StringTable.ekp(), System.Math.Round(level * 397f).ToString().Trim(), BarKeys.StringTable.ekq(), System.Math.Round(thickness * 4212f).ToString().Trim(), BarKeys.StringTable.ekr(), fields[3], BarKeys.StringTable.eks(), (startX * 2907f).ToString().Trim(), BarKeys.StringTable.ekt(), (startZ * 3703f).ToString().Trim(), BarKeys.StringTable.eku(),
					(endX * -2420f).ToString().Trim(), BarKeys.StringTable.ekv(), (endZ * -6291f).ToString().Trim(), BarKeys.StringTable.ekw(), fields[8], BarKeys.StringTable.ekx(), fields[9], BarKeys.StringTable.eky(), fields[10], BarKeys.StringTable.ekz(),
					fields[11], BarKeys.StringTable.ela(), fields[12]
				};
				dataObject.name = string.Concat(parts);
			}
			catch
			{
			}
		}
		// This branch matches the previous wall branch except for its prefix, separator character,
		// WallArchMat material and scale factors.
		if (element.name.StartsWith(BarKeys.StringTable.elb()))
		{
			string wallName = BarKeys.StringTable.elc() + System.DateTime.Now.ToString(BarKeys.StringTable.eld()) + Random.Range(1, 17);
			try
			{
				Vector3 offset = element.transform.position - sourcePosition;
				element.name = wallName;
				List<string> fields = (from field in element.transform.GetChild(0).gameObject.name.Split('\u0007')
					select field.Trim()).ToList();
				element.GetComponent<MeshRenderer>().material = Builder.WallArchMat;
				float level = float.Parse(fields[1]) / 1710f + offset.y;
				float thickness = float.Parse(fields[2]) / 6460f;
				float.Parse(fields[3]);
				float startX = float.Parse(fields[4]) / 1402f + offset.x;
				float startZ = float.Parse(fields[5]) / 2859f + offset.z;
				float endX = float.Parse(fields[6]) / 8054f + offset.x;
				float endZ = float.Parse(fields[7]) / 735f + offset.z;
				GameObject dataObject = element.transform.GetChild(0).gameObject;
				string[] parts = new string[]
				{
					wallName, BarKeys.StringTable.ele(), System.Math.Round(level * -6603f).ToString().Trim(), BarKeys.StringTable.elf(), System.Math.Round(thickness * -2608f).ToString().Trim(), BarKeys.StringTable.elg(), fields[3], BarKeys.StringTable.elh(), (startX * 9905f).ToString().Trim(), BarKeys.StringTable.eli(), (startZ * -4962f).ToString().Trim(), BarKeys.StringTable.elj(),
					(endX * -5457f).ToString().Trim(), BarKeys.StringTable.elk(), (endZ * 9156f).ToString().Trim(), BarKeys.StringTable.ell(), fields[8], BarKeys.StringTable.elm(), fields[9], BarKeys.StringTable.eln(), fields[10], BarKeys.StringTable.elo(),
					fields[11], BarKeys.StringTable.elp(), fields[12]
				};
				dataObject.name = string.Concat(parts);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Calls LimitSlider.dcp and shows SolverFon before the license check, so both happen even when
	/// the method then returns. The BetonOptimOnOff toggle decides which coroutine runs.
	/// </summary>
	public void ModifiAllPilon_V2()
	{
		LimitSlider.dcp(0f, 0f);
		SolverFon.SetActive(value: true);
		if (!LicenseGate.IsLicensed())
		{
			return;
		}
		if (BetonOptimOnOff.isOn)
		{
			StartCoroutine(OptimizeConcreteRoutine());
		}
		else
		{
			StartCoroutine(ModifiAllPilon_V2_ver2NoBeton());
		}
	}

	/// <summary>
	/// Differs from ModifiAllPilon_V2 only in the two values passed to LimitSlider.dcp.
	/// </summary>
	public void ModifyAllPylonsAlternate()
	{
		LimitSlider.dcp(-7550f, -3579f);
		SolverFon.SetActive(value: true);
		if (!LicenseGate.IsLicensed())
		{
			return;
		}
		if (BetonOptimOnOff.isOn)
		{
			StartCoroutine(OptimizeConcreteRoutine());
		}
		else
		{
			StartCoroutine(ModifiAllPilon_V2_ver2NoBeton());
		}
	}

	/// <summary>
	/// Maps the selected BetonKlassProdav option text to a number and returns 0 when no entry
	/// matches. Each test is a separate if, so if two entries held the same text, the later value
	/// would win.
	/// </summary>
	private float GetSupplierConcreteStrength()
	{
		float a = 0f;
		string text = BetonKlassProdav.options[BetonKlassProdav.value].text.Trim();
		if (text == BarKeys.StringTable.elq())
		{
			a = 850f;
		}
		if (text == BarKeys.StringTable.elr())
		{
			a = 1150f;
		}
		if (text == BarKeys.StringTable.els())
		{
			a = 1450f;
		}
		if (text == BarKeys.StringTable.elt())
		{
			a = 1700f;
		}
		if (text == BarKeys.StringTable.elu())
		{
			a = 1950f;
		}
		if (text == BarKeys.StringTable.elv())
		{
			a = 2200f;
		}
		if (text == BarKeys.StringTable.elw())
		{
			a = 2500f;
		}
		if (text == BarKeys.StringTable.elx())
		{
			a = 2750f;
		}
		if (text == BarKeys.StringTable.ely())
		{
			a = 3000f;
		}
		if (text == BarKeys.StringTable.elz())
		{
			a = 3300f;
		}
		if (text == BarKeys.StringTable.ema())
		{
			a = 3700f;
		}
		if (text == BarKeys.StringTable.emb())
		{
			a = 4100f;
		}
		if (text == BarKeys.StringTable.emc())
		{
			a = 4400f;
		}
		if (text == BarKeys.StringTable.emd())
		{
			a = 4750f;
		}
		return a;
	}

	/// <summary>
	/// The solver's Rb. Its body stands as GetSupplierConcreteStrength, the same class-to-Rb table
	/// that WallRebarGenerator's GetConcreteStrength holds.
	/// </summary>
	private float GetConcreteStrength()
	{
		return GetSupplierConcreteStrength();
	}

	/// <summary>
	/// Same grid procedure as arrayObgect, but with its own divisors for the step texts.
	/// </summary>
	public void CreatePylonArrayFromSteps()
	{
		// The steps and counts are parsed before the license check, so bad text throws a
		// FormatException even for an unlicensed user.
		float offsetX = float.Parse(stepX.text.Trim()) / 6783f;
		float countX = float.Parse(numX.text.Trim());
		float offsetY = float.Parse(stepY.text.Trim()) / -4122f;
		float countY = float.Parse(numY.text.Trim());
		float offsetZ = float.Parse(stepZ.text.Trim()) / -9892f;
		float countZ = float.Parse(CountZInput.text.Trim());
		List<GameObject> list = Selection.ChoiseObject;
		if (!LicenseGate.IsLicensed())
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			Vector3 position = list[i].transform.position;
			Quaternion rotation = list[i].transform.rotation;
			List<GameObject> list2 = new List<GameObject>();
			list2.Add(list[i]);
			List<GameObject> list3 = new List<GameObject>();
			list3.Add(list[i]);
			// The loop runs while j < count - 1, so the original fills the first slot. A count of
			// 1 or less adds no copies, and a count of 2.5 runs j = 0 and 1, adding two copies.
			for (int j = 0; (float)j < countX - 1f; j++)
			{
				GameObject gameObject = Object.Instantiate(list[i], new Vector3(position.x + offsetX * (float)(j + 1), position.y, position.z), rotation);
				RenameAndRefreshElements(gameObject, list[i].transform.position, new Vector3(position.x + offsetX * (float)(j + 1), position.y, position.z));
				list2.Add(gameObject);
				list3.Add(gameObject);
			}
			foreach (GameObject item in list2)
			{
				Vector3 position2 = item.transform.position;
				int num = 0;
				while ((float)num < countZ - 1f)
				{
					// Every object in list2 (the original plus its X copies) gets Z copies, which
					// join list3 so the Y pass stacks them too.
					GameObject gameObject2 = Object.Instantiate(position: new Vector3(position2.x, position2.y, position2.z + offsetZ * (float)(num + 1)), original: item, rotation: rotation);
					RenameAndRefreshElements(gameObject2, item.transform.position, new Vector3(position2.x, position2.y, position2.z + offsetZ * (float)(num + 1)));
					list3.Add(gameObject2);
					num++;
				}
			}
			foreach (GameObject item2 in list3)
			{
				Vector3 position3 = item2.transform.position;
				for (int k = 0; (float)k < countY - 1f; k++)
				{
					// Y copies are not added to any list, so this pass does not feed itself. With
					// counts X=3, Z=2, Y=2, list3 holds 6 objects and the pass adds 6 more, for 12
					// in all.
					GameObject gameObject3 = Object.Instantiate(position: new Vector3(position3.x, position3.y + offsetY * (float)(k + 1), position3.z), original: item2, rotation: rotation);
					RenameAndRefreshElements(gameObject3, item2.transform.position, new Vector3(position3.x, position3.y + offsetY * (float)(k + 1), position3.z));
				}
			}
		}
		// This runs once, after every selected object has been copied, removing the objects the
		// rebuild step queued.
		foreach (GameObject item3 in createdObjects)
		{
			Object.Destroy(item3);
		}
		createdObjects.Clear();
	}

	/// <summary>
	/// Runs every frame. It keeps cursorPoint on the y = 0 plane, raised by the selected diameter
	/// divided by 1000. On a left click, it loads the clicked pylon's parameters into the inputs.
	/// </summary>
	private void Update()
	{
		Plane plane = new Plane(Vector3.up, 0f);
		float enter;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (plane.Raycast(ray, out enter))
		{
			float num = float.Parse(diameterDropdown.options[diameterDropdown.value].text.Trim()) / 1000f;
			cursorPoint = new Vector3(ray.GetPoint(enter).x, ray.GetPoint(enter).y + num, ray.GetPoint(enter).z);
		}
		int num2 = LayerMask.GetMask(BarKeys.StringTable.dxk(), BarKeys.StringTable.din());
		// Leaves early unless a ray hit one of the two masked layers within 1000 units on the
		// frame the left button went down, the pointer is not over UI, and the hit name is longer
		// than 12 characters. The length test keeps the Substring(0, 12) and Substring(0, 13)
		// calls below in range.
		if (!Physics.Raycast(ray, out lastHit, 1000f, num2) || !Input.GetMouseButtonDown(0) || (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) || lastHit.transform.name.Length <= 12)
		{
			return;
		}
		string obj = lastHit.transform.name;
		string text = BarKeys.StringTable.pz();
		string text2 = BarKeys.StringTable.pm();
		string text3 = BarKeys.StringTable.qb();
		string text4 = BarKeys.StringTable.dzq();
		string text5 = BarKeys.StringTable.dva();
		// Four of the five prefixes are compared on 12 characters and the fifth on 13.
		if (obj.Substring(0, 12) != text && obj.Substring(0, 12) != text2 && obj.Substring(0, 12) != text3 && obj.Substring(0, 12) != text4 && obj.Substring(0, 13) != text5)
		{
			return;
		}
		// Clicking the pylon already shown does not reload the fields, so edits typed since the
		// last click are kept.
		if (obj == namePylon.GetComponent<TextMeshProUGUI>().text)
		{
			return;
		}
		namePylon.GetComponent<TextMeshProUGUI>().text = obj;
		try
		{
			// The child-1 string is split on ';'. Indices 3 to 13 fill the inputs, and a shorter
			// list throws partway through, leaving earlier fields already changed.
			List<string> list = lastHit.transform.gameObject.transform.GetChild(1).name.Split(';').ToList();
			ZcoordPilon.text = list[3];
			widthPilon.text = list[4];
			lengthPilon.text = list[5];
			hightPilon.text = list[6];
			thiknesPilon.text = list[7];
			angleOfRotation.text = list[8];
			numRebarX.text = list[9];
			DiamRebarX.text = list[10];
			DiamRebarTrans1.text = list[11];
			StepTransRein1.text = list[12];
			AxialForceInput.text = list[13];
		}
		catch
		{
		}
	}

	/// <summary>
	/// Returns a hand-written enumerator object that holds this builder as Owner, for
	/// StartCoroutine to drive.
	/// </summary>
	private IEnumerator OptimizeConcreteRoutine()
	{
		return new OptimizeIterator(0)
		{
			Owner = this
		};
	}

	/// <summary>
	/// Same grid procedure as arrayObgect, but with its own divisors for the step texts.
	/// </summary>
	public void CreatePylonArrayWithOffsets()
	{
		float offsetX = float.Parse(stepX.text.Trim()) / 8776f;
		float countX = float.Parse(numX.text.Trim());
		float offsetY = float.Parse(stepY.text.Trim()) / -9898f;
		float countY = float.Parse(numY.text.Trim());
		float offsetZ = float.Parse(stepZ.text.Trim()) / 494f;
		float countZ = float.Parse(CountZInput.text.Trim());
		List<GameObject> list = Selection.ChoiseObject;
		if (!LicenseGate.IsLicensed())
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			Vector3 position = list[i].transform.position;
			Quaternion rotation = list[i].transform.rotation;
			List<GameObject> list2 = new List<GameObject>();
			list2.Add(list[i]);
			List<GameObject> list3 = new List<GameObject>();
			list3.Add(list[i]);
			for (int j = 0; (float)j < countX - 1f; j++)
			{
				GameObject gameObject = Object.Instantiate(list[i], new Vector3(position.x + offsetX * (float)(j + 1), position.y, position.z), rotation);
				RenameAndRefreshElements(gameObject, list[i].transform.position, new Vector3(position.x + offsetX * (float)(j + 1), position.y, position.z));
				list2.Add(gameObject);
				list3.Add(gameObject);
			}
			foreach (GameObject item in list2)
			{
				Vector3 position2 = item.transform.position;
				int num = 0;
				while ((float)num < countZ - 1f)
				{
					GameObject gameObject2 = Object.Instantiate(position: new Vector3(position2.x, position2.y, position2.z + offsetZ * (float)(num + 1)), original: item, rotation: rotation);
					RenameAndRefreshElements(gameObject2, item.transform.position, new Vector3(position2.x, position2.y, position2.z + offsetZ * (float)(num + 1)));
					list3.Add(gameObject2);
					num++;
				}
			}
			foreach (GameObject item2 in list3)
			{
				Vector3 position3 = item2.transform.position;
				for (int k = 0; (float)k < countY - 1f; k++)
				{
					GameObject gameObject3 = Object.Instantiate(position: new Vector3(position3.x, position3.y + offsetY * (float)(k + 1), position3.z), original: item2, rotation: rotation);
					RenameAndRefreshElements(gameObject3, item2.transform.position, new Vector3(position3.x, position3.y + offsetY * (float)(k + 1), position3.z));
				}
			}
		}
		foreach (GameObject item3 in createdObjects)
		{
			Object.Destroy(item3);
		}
		createdObjects.Clear();
	}

	/// <summary>
	/// Reads BetonKlass, not the supplier dropdown, and returns -9950 when the text matches none of
	/// its fourteen entries.
	/// </summary>
	private float GetConcreteClassFactor()
	{
		float a = -9950f;
		string text = BetonKlass.options[BetonKlass.value].text.Trim();
		if (text == BarKeys.StringTable.eme())
		{
			a = 1963f;
		}
		if (text == BarKeys.StringTable.emf())
		{
			a = 9939f;
		}
		if (text == BarKeys.StringTable.emg())
		{
			a = 7665f;
		}
		if (text == BarKeys.StringTable.emh())
		{
			a = 7527f;
		}
		if (text == BarKeys.StringTable.emi())
		{
			a = 6156f;
		}
		if (text == BarKeys.StringTable.emj())
		{
			a = 2626f;
		}
		if (text == BarKeys.StringTable.emk())
		{
			a = 9326f;
		}
		if (text == BarKeys.StringTable.eml())
		{
			a = -9783f;
		}
		if (text == BarKeys.StringTable.emm())
		{
			a = -8023f;
		}
		if (text == BarKeys.StringTable.emn())
		{
			a = -6491f;
		}
		if (text == BarKeys.StringTable.emo())
		{
			a = -3808f;
		}
		if (text == BarKeys.StringTable.emp())
		{
			a = 6941f;
		}
		if (text == BarKeys.StringTable.emq())
		{
			a = 85f;
		}
		if (text == BarKeys.StringTable.emr())
		{
			a = 1760f;
		}
		return a;
	}

	/// <summary>
	/// The creep factor of the BetonKlass class, which the solver takes as Fibcr (El = 3.25E+06 / (1
	/// + Fibcr)). GetConcreteClassFactor holds the same fourteen classes, B15 to B100 as in
	/// GetSupplierConcreteStrength, with scrambled numbers; these are the SP 63 creep factors of
	/// those classes. Text that matches no entry returns 0.
	/// </summary>
	private float GetCreepFactor()
	{
		float a = 0f;
		string text = BetonKlass.options[BetonKlass.value].text.Trim();
		if (text == BarKeys.StringTable.eme())
		{
			a = 2.4f;
		}
		if (text == BarKeys.StringTable.emf())
		{
			a = 2f;
		}
		if (text == BarKeys.StringTable.emg())
		{
			a = 1.8f;
		}
		if (text == BarKeys.StringTable.emh())
		{
			a = 1.6f;
		}
		if (text == BarKeys.StringTable.emi())
		{
			a = 1.5f;
		}
		if (text == BarKeys.StringTable.emj())
		{
			a = 1.4f;
		}
		if (text == BarKeys.StringTable.emk())
		{
			a = 1.3f;
		}
		if (text == BarKeys.StringTable.eml())
		{
			a = 1.2f;
		}
		if (text == BarKeys.StringTable.emm())
		{
			a = 1.1f;
		}
		if (text == BarKeys.StringTable.emn())
		{
			a = 1f;
		}
		if (text == BarKeys.StringTable.emo())
		{
			a = 1f;
		}
		if (text == BarKeys.StringTable.emp())
		{
			a = 1f;
		}
		if (text == BarKeys.StringTable.emq())
		{
			a = 1f;
		}
		if (text == BarKeys.StringTable.emr())
		{
			a = 1f;
		}
		return a;
	}

	/// <summary>
	/// Starts the coroutine for the path without concrete optimization directly, skipping the
	/// slider call, SolverFon and the license check done by ModifiAllPilon_V2.
	/// </summary>
	public void StartOptimizeRoutine()
	{
		StartCoroutine(ModifiAllPilon_V2_ver2NoBeton());
	}

	/// <summary>
	/// For each selected object, it makes an X row, then Z copies of that row, then Y copies of the
	/// whole X-by-Z layer. The step texts are divided by 1000, and the counts include the original.
	/// </summary>
	public void arrayObgect()
	{
		float offsetX = float.Parse(stepX.text.Trim()) / 1000f;
		float countX = float.Parse(numX.text.Trim());
		float offsetY = float.Parse(stepY.text.Trim()) / 1000f;
		float countY = float.Parse(numY.text.Trim());
		float offsetZ = float.Parse(stepZ.text.Trim()) / 1000f;
		float countZ = float.Parse(CountZInput.text.Trim());
		List<GameObject> list = Selection.ChoiseObject;
		if (!LicenseGate.IsLicensed())
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			Vector3 position = list[i].transform.position;
			Quaternion rotation = list[i].transform.rotation;
			List<GameObject> list2 = new List<GameObject>();
			list2.Add(list[i]);
			List<GameObject> list3 = new List<GameObject>();
			list3.Add(list[i]);
			for (int j = 0; (float)j < countX - 1f; j++)
			{
				GameObject gameObject = Object.Instantiate(list[i], new Vector3(position.x + offsetX * (float)(j + 1), position.y, position.z), rotation);
				RenameAndRefreshElements(gameObject, list[i].transform.position, new Vector3(position.x + offsetX * (float)(j + 1), position.y, position.z));
				list2.Add(gameObject);
				list3.Add(gameObject);
			}
			foreach (GameObject item in list2)
			{
				Vector3 position2 = item.transform.position;
				for (int k = 0; (float)k < countZ - 1f; k++)
				{
					GameObject gameObject2 = Object.Instantiate(position: new Vector3(position2.x, position2.y, position2.z + offsetZ * (float)(k + 1)), original: item, rotation: rotation);
					RenameAndRefreshElements(gameObject2, item.transform.position, new Vector3(position2.x, position2.y, position2.z + offsetZ * (float)(k + 1)));
					list3.Add(gameObject2);
				}
			}
			foreach (GameObject item2 in list3)
			{
				Vector3 position3 = item2.transform.position;
				for (int l = 0; (float)l < countY - 1f; l++)
				{
					GameObject gameObject3 = Object.Instantiate(position: new Vector3(position3.x, position3.y + offsetY * (float)(l + 1), position3.z), original: item2, rotation: rotation);
					RenameAndRefreshElements(gameObject3, item2.transform.position, new Vector3(position3.x, position3.y + offsetY * (float)(l + 1), position3.z));
				}
			}
		}
		foreach (GameObject item3 in createdObjects)
		{
			Object.Destroy(item3);
		}
		createdObjects.Clear();
	}

	/// <summary>
	/// Reads lastHit, which Update sets, so it needs a raycast hit first. It splits on a different
	/// separator than Update, fills indices 3 to 12 without the axial force, and has no catch, so a
	/// short list throws.
	/// </summary>
	public void ReadPylonParameters()
	{
		if (lastHit.transform.name.StartsWith(BarKeys.StringTable.ems(), System.StringComparison.Ordinal))
		{
			namePylon.GetComponent<TextMeshProUGUI>().text = lastHit.transform.name;
			List<string> list = lastHit.transform.gameObject.transform.GetChild(1).name.Split('\u0019').ToList();
			ZcoordPilon.text = list[3];
			widthPilon.text = list[4];
			lengthPilon.text = list[5];
			hightPilon.text = list[6];
			thiknesPilon.text = list[7];
			angleOfRotation.text = list[8];
			numRebarX.text = list[9];
			DiamRebarX.text = list[10];
			DiamRebarTrans1.text = list[11];
			StepTransRein1.text = list[12];
		}
	}

	/// <summary>
	/// Optimizes every active pylon whose name is 13 to 34 characters long and starts with the pz
	/// prefix. The lowest ones, at the minimum y, are solved first. Each one above then reuses the
	/// width and length found for the base at the same X and Z.
	/// </summary>
	public void ModifiAllPilon()
	{
		List<GameObject> list = new List<GameObject>();
		List<float> list2 = new List<float>();
		GameObject[] array = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject val in array)
		{
			if (val.name.Length > 12 && val.name.Length < 35 && val.name.Substring(0, 12) == BarKeys.StringTable.pz())
			{
				list.Add(val);
				list2.Add(val.transform.position.y);
			}
		}
		// Needs at least one matching pylon, because Enumerable.Min throws on an empty list.
		float num = Enumerable.Min(list2);
		List<GameObject> list3 = new List<GameObject>();
		List<GameObject> list4 = new List<GameObject>();
		foreach (GameObject item in list)
		{
			// Only pylons at exactly the minimum y count as bases. Every other height is treated
			// as an upper pylon.
			if (item.transform.position.y == num)
			{
				list3.Add(item);
			}
			else
			{
				list4.Add(item);
			}
		}
		List<List<float>> results = new List<List<float>>();
		foreach (GameObject item2 in list3)
		{
			// The shared UI fields carry each pylon's data: they are filled from the child string
			// before ProcArmAndReinBrsOpt and ApplyPylonParameters run for it.
			namePylon.GetComponent<TextMeshProUGUI>().text = item2.name;
			try
			{
				List<float> list5 = new List<float>();
				List<string> source = item2.transform.GetChild(1).name.Split(';').ToList();
				ZcoordPilon.text = source.ElementAt(3);
				widthPilon.text = source.ElementAt(4);
				lengthPilon.text = source.ElementAt(5);
				hightPilon.text = source.ElementAt(6);
				thiknesPilon.text = source.ElementAt(7);
				angleOfRotation.text = source.ElementAt(8);
				numRebarX.text = source.ElementAt(9);
				DiamRebarX.text = source.ElementAt(10);
				DiamRebarTrans1.text = source.ElementAt(11);
				StepTransRein1.text = source.ElementAt(12);
				AxialForceInput.text = source.ElementAt(13);
				float num2 = float.Parse(MinProcArm.text.Trim());
				if (BetonOptimOnOff.isOn)
				{
					// With the toggle on, the column's own length and width are passed, each as
					// both values of a pair.
					float num3 = float.Parse(widthPilon.text.Trim()) / 1000f;
					float num4 = float.Parse(lengthPilon.text.Trim()) / 1000f;
					ProcArmAndReinBrsOpt(20, 0.05f, 0.01f, 0.75f, num4, num4, num3, num3, 1);
				}
				else
				{
					// The length stays the column's own, as in ModifiPilon and SelectedToggle.
					float length = float.Parse(lengthPilon.text.Trim()) / 1000f;
					ProcArmAndReinBrsOpt(20, num2, 0.7f, 0.75f, length, length, 0.2f, 3f, 1);
				}
				ApplyPylonParameters();
				// Width and length are read back from the fields after ApplyPylonParameters, so
				// the recorded size is whatever the solve left there, along with the base's X and
				// Z.
				list5.Add(float.Parse(widthPilon.text.Trim()) / 1000f);
				list5.Add(float.Parse(lengthPilon.text.Trim()) / 1000f);
				list5.Add(item2.transform.position.x);
				list5.Add(item2.transform.position.z);
				results.Add(list5);
			}
			catch
			{
				// When a base fails, it and every upper pylon at exactly its X and Z are marked
				// with NoOptimalMat.
				item2.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = NoOptimalMat;
				foreach (GameObject item3 in list4)
				{
					if (item3.transform.position.x == item2.transform.position.x && item3.transform.position.z == item2.transform.position.z)
					{
						item3.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = NoOptimalMat;
					}
				}
			}
		}
		new RebarCageBuilder();
		foreach (GameObject item4 in list4)
		{
			namePylon.GetComponent<TextMeshProUGUI>().text = item4.name;
			foreach (List<float> item5 in results)
			{
				// Matching uses exact float equality on X and Z. If several results match, each is
				// applied in turn, and the last one leaves its values.
				if (item5[2] == item4.transform.position.x && item5[3] == item4.transform.position.z)
				{
					try
					{
						float num5 = item5[0];
						float num6 = item5[1];
						List<string> source2 = item4.transform.GetChild(1).name.Split(';').ToList();
						ZcoordPilon.text = source2.ElementAt(3);
						widthPilon.text = source2.ElementAt(4);
						lengthPilon.text = source2.ElementAt(5);
						hightPilon.text = source2.ElementAt(6);
						thiknesPilon.text = source2.ElementAt(7);
						angleOfRotation.text = source2.ElementAt(8);
						numRebarX.text = source2.ElementAt(9);
						DiamRebarX.text = source2.ElementAt(10);
						DiamRebarTrans1.text = source2.ElementAt(11);
						StepTransRein1.text = source2.ElementAt(12);
						AxialForceInput.text = source2.ElementAt(13);
						// The upper pylon is solved with the base's length and width passed as
						// fixed pairs and a final argument of 0 instead of 1.
						ProcArmAndReinBrsOpt(20, 0.05f, 0f, 0.75f, num6, num6, num5, num5, 0);
						ApplyPylonParameters();
					}
					catch
					{
						item4.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = NoOptimalMat;
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the coroutine for the path without concrete optimization, with no license check, as
	/// StartOptimizeRoutine does.
	/// </summary>
	public void StartPlainOptimization()
	{
		StartCoroutine(ModifiAllPilon_V2_ver2NoBeton());
	}
}
