/*
 * Lays out a foundation of pile cubes in the scene, turns it into a BriefFiniteElementNet model,
 * solves it and prunes weakly loaded piles over repeated rounds. PreProcessor starts the placement
 * coroutines in a fixed order: slab triangles over the footprint plus a copy set higher, then
 * paired piles along segments read from object names, then a grid of piles inside the footprint
 * polygon that keeps only those clear of the line piles, then strip cubes, which two snap
 * coroutines move onto triangle corners. SolverCoroutine finds these objects again by name, builds
 * shells, bars, supports and nodal loads, solves, and stores each pile's support force and
 * position in two parallel lists. IterationCoroutine alternates FilterResultsCoarse, which reads
 * those lists, with new solves. It uses the number in the Iterator text, which each solve raises,
 * to know when a solve has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BriefFiniteElementNet;
using BriefFiniteElementNet.Elements;
using BriefFiniteElementNet.Sections;
using System.Diagnostics;

using TMPro;
using System.Globalization;
using System.Linq;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using System;
using UnityEngine.UI.Extensions;

/// <summary>
/// Settings come from inspector-wired UI fields, parsed with int.Parse or float.Parse only when
/// used, so an empty or non-numeric field throws at that moment. These inputs are parsed in the
/// current culture, unlike the ';' fields read from object names, which swap commas for points and
/// use the invariant culture.
/// </summary>
public class FoundationController : MonoBehaviour
{
	/// <summary>
	/// Object whose TextMeshProUGUI text is the name of the scene object that ParseSupportPoints
	/// reads the footprint polygon from.
	/// </summary>
	public GameObject name;
	/// <summary>
	/// Its position and scale give the footprint extents; its centre y plus half its height is the
	/// plane on which slab triangles, pile tops and strip bottoms end up.
	/// </summary>
	public GameObject BoundBox;

	/// <summary>
	/// Pile cube sizes in x and z. These and the other length inputs (spacing, depth, minimum
	/// spacing, floor height) are divided by 1000 when read, so 300 becomes 0.3.
	/// </summary>
	public TMP_InputField SizeXInput;
	public TMP_InputField SizeYInput;
	/// <summary>
	/// Pile spacing, used both as the grid step and as the station step along segments.
	/// </summary>
	public TMP_InputField PredShag;

	/// <summary>
	/// Pile depth: the y size of every pile cube, and the length multiplied by the pile count in
	/// the cost.
	/// </summary>
	public TMP_InputField glubina;
	
	/// <summary>
	/// Minimum distance between pile centres, checked when line piles are placed and when grid
	/// piles are kept.
	/// </summary>
	public TMP_InputField MShag;

    public Material PylonMat;

	/// <summary>
	/// Set to the largest and smallest pile support force after each solve.
	/// </summary>
	public TextMeshProUGUI MaxText;
	public TextMeshProUGUI MinText;

	/// <summary>
	/// Set to the number of piles whose support force was read in the last solve.
	/// </summary>
	public TextMeshProUGUI CountSvai;
	/// <summary>
	/// Counter that SolverCoroutine raises by one at its end and IterationCoroutine polls; it must
	/// always hold an integer for int.Parse.
	/// </summary>
	public TextMeshProUGUI Iterator;
	/// <summary>
	/// Number of solver rounds to run; it also sets the progress step 1/(n + 2).
	/// </summary>
	public TMP_InputField NumIter;
	
	/// <summary>
	/// Set to the sum of all pile support forces.
	/// </summary>
	public TextMeshProUGUI SumMass;
	/// <summary>
	/// Pile and work cost per unit of pile length; both are added and multiplied by depth and pile
	/// count.
	/// </summary>
	public TMP_InputField costSvai;
	public TMP_InputField costRabotaSvai;

	public TextMeshProUGUI StoimostItogo;

	/// <summary>
	/// Load value used for the upper-layer and lower-layer nodal loads; unlike the lengths it is
	/// not divided by 1000. NumEtagey multiplies the upper-layer and strip-top loads.
	/// </summary>
	public TMP_InputField NnaPlitu;
	public TMP_InputField NumEtagey;

	/// <summary>
	/// Floor height, which after division by 1000 scales the strip-top load.
	/// </summary>
	public TMP_InputField Hetaga;

	/// <summary>
	/// Thresholds for FilterResultsCoarse: a force limit, and the percentage of piles above it at
	/// or past which no pile is removed.
	/// </summary>
	public TMP_InputField MaxN;
	public TMP_InputField ProcentOtklon;

    /// <summary>
    /// Only its high value is used, as run progress from 0 to 1.
    /// </summary>
    public RangeSlider ProgressSlider;

	/// <summary>
	/// Shown by PreProcessor and hidden by IterationCoroutine once the last round is done.
	/// </summary>
	public GameObject SolvSvaiPanel;
    /// <summary>
    /// Support force of each pile from the latest solve; entry i belongs to the position at entry i
    /// of endWhitePoints, as SolverCoroutine fills both in one place.
    /// </summary>
    private List<double> GlobalZapasNesushagoi = null;
    private List<Vector3> endWhitePoints = null;
    /// <summary>
    /// Creates both lists so iterator() can clear them and FilterResultsCoarse can read them before
    /// any solve.
    /// </summary>
    void Start()
	{
		GlobalZapasNesushagoi = new List<double>();
		endWhitePoints = new List<Vector3>();
	}

	/// <summary>
	/// Solves A + UA(B − A) = C + UB(D − C); denum is the cross product of the two directions, so
	/// parallel or collinear segments give 0 and report no intersection. endseg true also accepts a
	/// touch at an end (UA or UB exactly 0 or 1), false needs a crossing strictly inside both.
	/// Example: A(0,0) B(2,0) C(1,−1) D(1,1) give denum 4, UA 0.5 and UB 0.5, a crossing at (1,0).
	/// </summary>
	public static bool SegmentsIntersect(Vector2 A, Vector2 B ,Vector2 C, Vector2 D, bool endseg)
	{
		bool intr = false;
		float denum = (D.y - C.y) * (B.x - A.x) - (D.x - C.x) * (B.y - A.y);
        if (denum != 0f)
        {
            float UA = ((D.x - C.x) * (A.y - C.y) - (D.y - C.y) * (A.x - C.x)) / denum;
            float UB = ((B.x - A.x) * (A.y - C.y) - (B.y - A.y) * (A.x - C.x)) / denum;
            if (endseg)
            {
                if (UA >= 0f && UA <= 1f && UB >= 0f && UB <= 1f)
                    intr = true;
            }
            else
            {
                if (UA > 0f && UA < 1f && UB > 0f && UB < 1f)
                    intr = true;
            }
        }

		return intr;
	}
	/// <summary>
	/// StartCoroutine returns at the solver's first wait, so the caller gets control back before
	/// any model is built.
	/// </summary>
	public void RunSolver()
	{
        StartCoroutine(SolverCoroutine());
    }

	/// <summary>
	/// Starts a further SolverCoroutine the same way as RunSolver.
	/// </summary>
	public void RestartSolver()
	{
        StartCoroutine(SolverCoroutine());
    }

	/// <summary>
	/// Moves each strip cube lying inside a slab triangle, or on its edge, onto the nearest of that
	/// triangle's first three corners, with its bottom on the slab plane. This makes its bar ends
	/// coincide with solver nodes.
	/// </summary>
	IEnumerator PylonSnapCoroutine()
	{
		// Destroy only takes effect at the end of a frame, so this wait lets the triangles removed
		// by MeshFloorCoroutine disappear before the triangle search below.
		yield return new WaitForSeconds (0.1f);

		float a = BoundBox.transform.position.y;
		float b = BoundBox.transform.localScale.y;
        // Example: a box at y 0 with height 0.4 gives c 0.2, so a strip cube of height 3 is
        // centred at 1.7.
        float c = a + b / 2; // bottom bbox

        float d = float.Parse(glubina.text.Trim()) / 1000;

		List<GameObject> SvaiObj = new List<GameObject>(); // new svai

		// Strip cubes are gathered first so each slab triangle below can test all of them.
		foreach (GameObject gn in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gn.name == BarKeys.StringTable.ewy())
			{
				SvaiObj.Add(gn);
			}
		}

		// A triangle's world corners are rebuilt for each cube and only x and z are kept, since
		// the footprint tests are 2D.
		foreach (GameObject gn in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gn.name == BarKeys.StringTable.qi())
			{
				for (int i = 0; i < SvaiObj.Count; i++) {
					List<Vector2> AllEdge = new List<Vector2>();
					MeshFilter meshFilter = gn.GetComponent<MeshFilter> ();
					Matrix4x4 localToWorld = gn.transform.localToWorldMatrix;
					for (int j = 0; j < meshFilter.mesh.vertices.Length; j++) {
						Vector3 mesh_WorldCoordinateVert = localToWorld.MultiplyPoint3x4 (meshFilter.mesh.vertices [j]); 
						AllEdge.Add (new Vector2 (mesh_WorldCoordinateVert.x, mesh_WorldCoordinateVert.z));
					}
                    // Once a cube sits on a corner, neighbouring triangles sharing that corner
                    // find it on their edge, and their nearest corner is that same point, so they
                    // leave it in place up to float noise.
                    if (IsPointInside(AllEdge, new Vector2(SvaiObj[i].transform.position.x, SvaiObj[i].transform.position.z)) == true || IsPointOnEdge(AllEdge, new Vector2(SvaiObj[i].transform.position.x, SvaiObj[i].transform.position.z)))
					{
						List<float> offsertX = new List<float> ();
                        // All three targets share one y, so the y gap adds the same to each
                        // distance and the nearest corner in 3D is also the nearest in x and z.
                        offsertX.Add(Vector3.Distance(SvaiObj[i].transform.position, new Vector3(AllEdge[0].x, c + SvaiObj[i].transform.localScale.y / 2, AllEdge[0].y))); // Bottom
                        offsertX.Add(Vector3.Distance(SvaiObj[i].transform.position, new Vector3(AllEdge[1].x, c + SvaiObj[i].transform.localScale.y / 2, AllEdge[1].y))); // Bottom
                        offsertX.Add(Vector3.Distance(SvaiObj[i].transform.position, new Vector3(AllEdge[2].x, c + SvaiObj[i].transform.localScale.y / 2, AllEdge[2].y))); // Bottom

						float min = offsertX.Min ();
						for (int row = 0; row < offsertX.Count; row++) {
                            // The distance is recomputed and compared with min by exact equality,
                            // which holds for the corner that produced min; the cube moves there.
                            if (Vector3.Distance(SvaiObj[i].transform.position, new Vector3(AllEdge[row].x, c + SvaiObj[i].transform.localScale.y / 2, AllEdge[row].y)) == min)
							{
                                SvaiObj[i].transform.position = new Vector3(AllEdge[row].x, c + SvaiObj[i].transform.localScale.y / 2, AllEdge[row].y);
                            }
						}

					}
				}
			}
		}

		yield return new WaitForSeconds (0.1f);
	}

	/// <summary>
	/// Order matters: StartCoroutine runs each coroutine up to its first yield before returning,
	/// and the mesh, line, grid, reset and strip coroutines create or remove their objects before
	/// yielding. So PlacementResetCoroutine finds the containers made by the line and grid steps,
	/// and the two snaps, which wait first, run after everything started here.
	/// </summary>
	public void PreProcessor()
	{
        Debug.Log(BarKeys.StringTable.exx());
		SolvSvaiPanel.SetActive (true);

        StartCoroutine (MeshFloorCoroutine ());
		StartCoroutine (LinePileCoroutine ());
		StartCoroutine (PileGridCoroutine ());
		StartCoroutine (PlacementResetCoroutine ());
        // Without a license only the mesh and the pile layout are built; strips, snaps and the
        // first progress step are skipped.
        if (LicenseGate.IsLicensed() == false)
        {
			return;
		}
		StartCoroutine (PylonBuilderCoroutine ());
		StartCoroutine (PylonSnapCoroutine ());
		StartCoroutine (SectionSnapCoroutine ());
		// Example: NumIter 3 gives rate 1/5 = 0.2, the same step IterationCoroutine adds each
		// round before setting 1 at the end.
		int itera = int.Parse(NumIter.text.Trim ());
		float rate = 1.0f / (itera + 2.0f);
		ProgressSlider.SetValues(0f, rate);
	}

	/// <summary>
	/// Each GameObject.Find returns one active object of that name, so only the first match of each
	/// of the five names is removed, at the end of the frame.
	/// </summary>
	public void ClearPrimaryObjects()
	{
		Resources.UnloadUnusedAssets ();
        Destroy(GameObject.Find(BarKeys.StringTable.exy()));
        Destroy (GameObject.Find (BarKeys.StringTable.exz()));
        Destroy (GameObject.Find (BarKeys.StringTable.eya()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyb()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyc()));
	}

	/// <summary>
	/// C# % keeps the sign of x, so adding m and taking % again maps any x into 0..m−1:
	/// WrapIndex(−1, 3) is 2 and WrapIndex(3, 3) is 0. An m of 0 throws DivideByZeroException.
	/// </summary>
	static public int WrapIndex(int x, int m)
	{		
		int r = x % m;
		x = (r + m) % m ; return x;
	}

	/// <summary>
	/// Creates an object named text with a TextMesh showing t. The 90° x rotation lays it flat in
	/// the x–z plane so it reads from above, rot turns it about y, offset shifts it along z, and
	/// size scales the fixed 100-point font. It is anchored at its lower centre and parented under
	/// Group.
	/// </summary>
	public void CreateLabel(string text, string t, Vector3 pos, float size, Color color,float offset ,GameObject Group,float rot)
	{
        GameObject gameTextObject = new GameObject(text);
        gameTextObject.transform.localScale = new Vector3(size, size, size);
        gameTextObject.transform.eulerAngles = new Vector3(90, rot, 0);
        gameTextObject.transform.position = new Vector3(pos.x, pos.y, pos.z + offset);
        gameTextObject.AddComponent<TextMesh> ();
		gameTextObject.GetComponent<TextMesh> ().fontSize = 100;
		gameTextObject.GetComponent<TextMesh> ().anchor = TextAnchor.LowerCenter;
		gameTextObject.GetComponent<TextMesh> ().color = color;
		gameTextObject.GetComponent<TextMesh> ().text = t.ToString();
		gameTextObject.GetComponent<TextMesh> ().fontStyle = FontStyle.Bold;
		gameTextObject.transform.SetParent (Group.transform);
	}

	/// <summary>
	/// Finds the object named by the text in name, splits its first child's name on ';', skips the
	/// first three fields and reads the rest as x, y pairs divided by 1000. Example:
	/// "a;b;c;1000;2000;3000;4000;" splits into eight fields and gives (1, 2) and (3, 4), and the
	/// empty last field is skipped. The returned y is compared with scene z by every caller.
	/// </summary>
	public List<Vector2> ParseSupportPoints() // from Bbox
	{
		List<Vector2> AllEdge = new List<Vector2> ();
		List<string> substrings = GameObject.Find(name.GetComponent<TextMeshProUGUI>().text).transform.GetChild(0).name.Split(';').ToList();
		int cursorSubstring0 = 3; //first numbers

		for (int i = 3; i < substrings.Count; i=i+2) // every 2 number
		{
			if (substrings [i].Length > 0) 
			{
				// Commas become points and parsing uses the invariant culture, so "1,5" and "1.5"
				// give the same value.
				double resultx = double.Parse(substrings[cursorSubstring0].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000; //1000 = m for Unity
				double resulty = double.Parse((substrings[cursorSubstring0+1].Replace(',', '.')),CultureInfo.InvariantCulture.NumberFormat) / 1000; //1000 = m for Unity
                AllEdge.Add(new Vector2((float)resultx, (float)resulty));
                cursorSubstring0 = cursorSubstring0 + 2;
            }
		}
        return AllEdge;
	}

    /// <summary>
    /// Lifts every active object named by exb(), the pile cubes, by 0.05 in y.
    /// </summary>
    public void RaiseSectionObjects()
	{
		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gameObject.name == BarKeys.StringTable.exb())
			{
				gameObject.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y + 0.05f, gameObject.transform.position.z);
			}
		}	
	}

	/// <summary>
	/// Removes the first active object of each of five names, as ClearPrimaryObjects does for its
	/// set.
	/// </summary>
	public void ClearSupportObjects()
	{
		Resources.UnloadUnusedAssets ();
		Destroy (GameObject.Find (BarKeys.StringTable.eye()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyf()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyg()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyh()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyi()));
    }

	/// <summary>
	/// Same pattern for the five result groups.
	/// </summary>
	public void ClearResultObjects()
	{
		Resources.UnloadUnusedAssets ();
		Destroy (GameObject.Find (BarKeys.StringTable.eyj()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyk()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyl()));
        Destroy (GameObject.Find (BarKeys.StringTable.eym()));
        Destroy (GameObject.Find (BarKeys.StringTable.eyn()));
    }

    /// <summary>
    /// Same snap as PylonSnapCoroutine but for pile cubes: each one inside or on a slab triangle
    /// moves to that triangle's nearest corner and is centred d/2 below h, so its top lies on the
    /// plane of the triangles, where SolverCoroutine looks for the pile's top node.
    /// </summary>
    IEnumerator SectionSnapCoroutine() // control dub point
	{
		yield return new WaitForSeconds(0.1f);

		List<GameObject> SvayObj = new List<GameObject>(); // new svai

		float f = BoundBox.transform.position.y;
		float g = BoundBox.transform.localScale.y;
        // h is the box centre y plus half its height, the plane MeshFloorCoroutine puts the
        // triangles on.
        float h = f + g / 2; // bottom bbox
		float d = float.Parse(glubina.text.Trim()) / 1000;

		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gameObject.name == BarKeys.StringTable.exb()) 
			{
				SvayObj.Add(gameObject);
			}
		}

		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gameObject.name == BarKeys.StringTable.qi() )
			{
				for (int i = 0; i < SvayObj.Count; i++) {
					List<Vector2> AllEdge = new List<Vector2>();
					MeshFilter meshFilter = gameObject.GetComponent <MeshFilter> ();
					Matrix4x4 localToWorld = gameObject.transform.localToWorldMatrix;

					for (int j = 0; j < meshFilter.mesh.vertices.Length; j++) {
						Vector3 mesh_WorldCoordinateVert = localToWorld.MultiplyPoint3x4 (meshFilter.mesh.vertices [j]); 
						AllEdge.Add (new Vector2 (mesh_WorldCoordinateVert.x, mesh_WorldCoordinateVert.z));
					}
					if (IsPointInside (AllEdge,new Vector2(SvayObj[i].transform.position.x,SvayObj[i].transform.position.z)) == true || IsPointOnEdge (AllEdge,new Vector2(SvayObj[i].transform.position.x,SvayObj[i].transform.position.z)))
					{
						List<float> offsertX = new List<float>();
						// As with strips, the shared target y makes the nearest corner in 3D the
						// nearest in x and z. Example: h 0.2 and depth 12000 put the pile centre
						// at 0.2 − 6 = −5.8.
						offsertX.Add(Vector3.Distance(SvayObj[i].transform.position, new Vector3 (AllEdge [0].x, h - d / 2, AllEdge [0].y))); //Bottom
						offsertX.Add(Vector3.Distance(SvayObj[i].transform.position, new Vector3 (AllEdge [1].x, h - d / 2, AllEdge [1].y))); //Bottom
						offsertX.Add(Vector3.Distance(SvayObj[i].transform.position, new Vector3 (AllEdge [2].x, h - d / 2, AllEdge [2].y))); //Bottom

						float min = offsertX.Min ();
						for (int row = 0; row < offsertX.Count; row++) {
							if (Vector3.Distance(SvayObj[i].transform.position, new Vector3 (AllEdge [row].x, h - d / 2, AllEdge [row].y)) == min) 
							{
								SvayObj [i].transform.position = new Vector3 (AllEdge [row].x, h - d / 2, AllEdge [row].y);
							}
						}
					}
				}
			}
		}
		yield return new WaitForSeconds(0.1f);
	}

    /// <summary>
    /// Fills the box footprint with a regular grid of pile cubes in a new container, then destroys
    /// those whose centre in x and z lies outside the footprint polygon. The counts are the box
    /// sizes over the spacing, rounded: a 3.0 by 1.8 box with spacing 600 gives 5 by 3, so 15 cubes
    /// before the polygon test.
    /// </summary>
    IEnumerator PileGridCoroutine()
    {
        float A = float.Parse(SizeXInput.text.Trim()) / 1000; // A from Canvas m
        float B =  float.Parse(SizeYInput.text.Trim()) / 1000; // B from Canvas m
        float PredicateShag = float.Parse(PredShag.text.Trim()) / 1000; // PredicateShag from Canvas m

		float pylonDepth = float.Parse(glubina.text.Trim ()) / 1000;

        List<Vector2> AllEdge = ParseSupportPoints(); // all vertex from txt table
        float x = BoundBox.transform.position.x;
        float y = BoundBox.transform.position.y;
        float z = BoundBox.transform.position.z;

        float xScale = BoundBox.transform.localScale.x; // SCALE
        float yScale = BoundBox.transform.localScale.y;
        float zScale = BoundBox.transform.localScale.z;

        float positiveXLeft = x + xScale / 2; //BOUNBOX
        float negativeXLeft = x - xScale / 2;
        float positiveZLeft = z + zScale / 2;
        float negativeZLeft = z - zScale / 2; 
        // Cubes are centred half the depth below this face, so their tops lie on it.
        float topLeft_Y = y + yScale / 2;

        float X_edge = positiveXLeft - negativeXLeft;
        float Z_edge = positiveZLeft - negativeZLeft;

        int num_X = (int)Math.Round((double)(X_edge / PredicateShag)); // quantity ormatures in X
        int num_Y = (int)Math.Round((double)(Z_edge / PredicateShag)); // quantity ormatures in Y

        List<GameObject> AllOormaturs = new List<GameObject>();

        //Setting First orimatures and rotation
        GameObject firstSvaiContainer = new GameObject(BarKeys.StringTable.exa());
        // The first cube is the template; every other grid cube is an Instantiate copy that keeps
        // its scale, material and rotation.
        GameObject firsSvayOBj = GameObject.CreatePrimitive(PrimitiveType.Cube); 
        firsSvayOBj.name = BarKeys.StringTable.exb();
        firsSvayOBj.transform.position = new Vector3(negativeXLeft, topLeft_Y - pylonDepth / 2, negativeZLeft + 0.3f); //base stolb init position
        firsSvayOBj.transform.localScale = new Vector3(A, pylonDepth, B);
		firsSvayOBj.GetComponent<Renderer> ().material = PylonMat;
        Quaternion rot = firsSvayOBj.transform.rotation;
        firsSvayOBj.transform.SetParent(firstSvaiContainer.transform);
        List<GameObject> FirstOrimatures = new List<GameObject>();
        FirstOrimatures.Add(firsSvayOBj);
        AllOormaturs.Add(firsSvayOBj);
        //Generate first orimature
        for (int i = 0; i < num_X - 1; i++)
        {
            // Copies at spacing PredicateShag along x form the first row.
            GameObject gameObject = Instantiate(firsSvayOBj, new Vector3(firsSvayOBj.transform.position.x + PredicateShag * (i + 1), topLeft_Y - pylonDepth / 2, firsSvayOBj.transform.position.z + 0.3f), rot);
            gameObject.name = BarKeys.StringTable.exb();
            FirstOrimatures.Add(gameObject);
            AllOormaturs.Add(gameObject);
            gameObject.transform.SetParent(firstSvaiContainer.transform); // parent
        }
        //Generate orimatures matrix
        foreach (GameObject gameObjectPos in FirstOrimatures)
        {
            Vector3 firstsvayPos = gameObjectPos.transform.position;//position first svai
            // Each first-row cube is copied num_Y − 1 times along z, giving num_X × num_Y cubes in
            // all.
            for (int i = 0; i < num_Y - 1; i++)
            {
                GameObject gameObject = Instantiate(gameObjectPos, new Vector3(firstsvayPos.x, topLeft_Y - pylonDepth / 2, firstsvayPos.z + PredicateShag * (i + 1)), rot);
                gameObject.name = BarKeys.StringTable.exb();
                AllOormaturs.Add(gameObject);
                gameObject.transform.SetParent(firstSvaiContainer.transform);
            }
        }
        //Delete orimatures in AllOrimatures<GameObject> if it is not in Polygon 
        foreach (GameObject gameObject in AllOormaturs)
        {
            // Destroy is deferred to the frame's end, so cubes removed here are still children of
            // the container when PlacementResetCoroutine runs in this frame; they are gone after
            // the frame either way.
            if (IsPointInside(AllEdge, new Vector2(gameObject.transform.position.x, gameObject.transform.position.z)) == false)
            {
                Destroy(gameObject);
            }
        }
		yield return new WaitForSeconds(0.1f);
    }

	/// <summary>
	/// Keeps a grid cube only when no line pile lies closer than the minimum spacing; kept cubes
	/// move into the line-pile container and the grid container is destroyed with the rest. Both
	/// containers must already exist, so this has to start after LinePileCoroutine and
	/// PileGridCoroutine. Example: with minimum spacing 500, a grid cube 0.3 from a line pile is
	/// dropped and one 0.6 away is kept.
	/// </summary>
	IEnumerator PlacementResetCoroutine()
	{
		float dmin = float.Parse(MShag.text.Trim()) / 1000;
		GameObject newDirtyFIeld = GameObject.Find(BarKeys.StringTable.exc());
		GameObject oldDestroyFIeld = GameObject.Find(BarKeys.StringTable.exa());
		// Survivors are collected first and moved only after the loop, since reparenting would
		// change the child list being enumerated.
		List<GameObject> SuccessSetted = new List<GameObject> ();
		foreach (Transform transformFirst in oldDestroyFIeld.transform)
		{
			int c = 0;
			foreach (Transform transformSecond in newDirtyFIeld.transform)
			{
				if (Vector3.Distance (transformFirst.position, transformSecond.position) < dmin) {
					c++;
				}
			}
			if (c == 0) {
				SuccessSetted.Add (transformFirst.gameObject);
			}
		}
		// Destroy takes effect at frame end, so the survivors reparented below have left the
		// container by then and are kept.
		Destroy (oldDestroyFIeld);

		foreach (GameObject gameObject in SuccessSetted) {
			gameObject.transform.SetParent (newDirtyFIeld.transform);
		}
		yield return new WaitForSeconds (0.1f);
	}

	/// <summary>
	/// Removes the line-pile container, the result labels, the slab mesh container, the strip
	/// container and one more group named by exw(), first active match of each.
	/// </summary>
	public void ClearSolver()
	{
		Resources.UnloadUnusedAssets ();
        Destroy(GameObject.Find(BarKeys.StringTable.exc ()));
        Destroy(GameObject.Find(BarKeys.StringTable.dt()));
        Destroy(GameObject.Find(BarKeys.StringTable.qh()));
        Destroy(GameObject.Find(BarKeys.StringTable.exw()));
        Destroy(GameObject.Find(BarKeys.StringTable.ewz()));
	}

	/// <summary>
	/// Removes some of the least loaded piles after a solve. It pairs each stored position with its
	/// force, sorts by force ascending and takes the percentage of piles whose force exceeds MaxN.
	/// Within the lowest Count/10 entries, integer division so 45 piles check 4, a pile is marked
	/// when that percentage is below ProcentOtklon and its force is below MaxN and below 0.8 of the
	/// mean. Marked piles are destroyed by matching their rounded x and z.
	/// </summary>
	public void FilterResultsCoarse()
	{
		Dictionary<Vector3, double> CarringCapacityPile = new Dictionary<Vector3, double>();
		// Both lists come from the same SolverCoroutine loop, so index i of each belongs to one
		// pile.
		for(int i=0;i<GlobalZapasNesushagoi.Count;i++)
		{
			CarringCapacityPile.Add(endWhitePoints[i],GlobalZapasNesushagoi[i]);
		}
		Dictionary<Vector3, double> SortedBy_CarringCapacityPile = CarringCapacityPile.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

        int maxN = int.Parse(MaxN.text.Trim()); 
        int procentOtklon = int.Parse(ProcentOtklon.text.Trim()); 
		double serdnees = 0;

        if (GlobalZapasNesushagoi != null && GlobalZapasNesushagoi.Count > 0)
        {
            List<double> countOfZapNes = new List<double>();

            foreach (double zapasNeshag in GlobalZapasNesushagoi)
            {
                if (zapasNeshag > maxN)
                {
                    countOfZapNes.Add(zapasNeshag);
                }
            }
            double currentCount_ZapasNes = GlobalZapasNesushagoi.Count();
            double currentCountZapasNesushagoi = countOfZapNes.Count();
            // The percentage stays 0 when no force exceeds MaxN; example: 3 of 40 above gives 7.5.
            if (countOfZapNes.Count() > 0)
            {
                serdnees = (currentCountZapasNesushagoi / currentCount_ZapasNes) * 100.0;
            }
        }

        // On the first round both lists are empty, Max throws InvalidOperationException, and the
        // empty catch leaves every pile in place.
        try
		{
			double maxZapas=GlobalZapasNesushagoi.Max();
			double minZapas = GlobalZapasNesushagoi.Min();
			double countZapNesushi= GlobalZapasNesushagoi.Count();
			double averageZapasNes = GlobalZapasNesushagoi.Sum() / GlobalZapasNesushagoi.Count();
			List<Vector3> SvayBad = new List<Vector3>();
            // Example: 30 piles with mean 10, MaxN 20, none above it and ProcentOtklon 5: the
            // percentage is 0, the three lowest are checked and those under 8 are marked.
            for (int i = 0; i < SortedBy_CarringCapacityPile.Count / 10; i++)
            {
                if (serdnees < procentOtklon)
				{
                    if (SortedBy_CarringCapacityPile.ElementAt(i).Value < maxN)
					{
						if (SortedBy_CarringCapacityPile.ElementAt(i).Value < averageZapasNes*0.8f)
						{
							SvayBad.Add (SortedBy_CarringCapacityPile.ElementAt(i).Key);
						}
					}
				}
			}

			// Pile x and z are rounded to four places as SolverCoroutine rounded them before
			// storing, so a cube still at its solved position compares equal to its stored point.
			foreach (GameObject gm in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
				if (gm.name == BarKeys.StringTable.exb())
				{
					decimal g11 = System.Math.Round((decimal)gm.transform.position.x, 4, MidpointRounding.AwayFromZero);
					decimal g12 = System.Math.Round((decimal)gm.transform.position.z, 4, MidpointRounding.AwayFromZero);
					foreach (Vector3 Badsvay in SvayBad)
					{
						if (Badsvay.x == (float)g11 && Badsvay.z == (float)g12) {
							Destroy (gm);
						}
					}
				}
			}
		}catch{
		}
	}

	/// <summary>
	/// Covers the box footprint with right triangles of side 0.2, keeps those with at least one
	/// corner inside the footprint polygon, and after a short wait places a copy of the whole set 3
	/// higher. The first two loops build one column of nY square cells just left of the box, each
	/// split into two triangles, and the next loop copies that column nX times to the right. Each
	/// triangle is its own object with a MeshFilter, a MeshCollider and a random grey colour.
	/// </summary>
	IEnumerator MeshFloorCoroutine()
	{
		float shag = 0.2f; //step line
		float a = BoundBox.transform.position.x;
		float b = BoundBox.transform.position.y;
		float c = BoundBox.transform.position.z;
		float scaleX = BoundBox.transform.localScale.x;
		float scaleY = BoundBox.transform.localScale.y;
		float scaleZ = BoundBox.transform.localScale.z;
		float xmax = a + scaleX / 2;
		float xmin = a - scaleX / 2;
		float zmax = c + scaleZ / 2;
		float zmin = c - scaleZ / 2;
		// Centre y plus half the height: the same plane the snaps and pile tops use.
		float ybottom = b + scaleY / 2; // BOTTOM BBOX 
		// Cell counts are the box size over 0.2, floored, plus 2; example: a 1.1 wide box gives 5
		// + 2 = 7 cells.
		int nY = (int)((zmax-zmin)/shag) + 2;// +2 for good border
        int nX = (int)((xmax - xmin) / shag) + 2;

		GameObject SvayObj = new GameObject(BarKeys.StringTable.qh()); //empty obj for all lines
		
		for (int i = 0; i < nY; i++) //matrix first lines
		{
			// Corners at (low x, low z), (low x, high z) and (high x, high z) of cell i.
			Vector3[] vertices = new Vector3[] 
				{     
					new Vector3(xmin-shag, ybottom, zmin-shag+shag*i),
					new Vector3(xmin-shag, ybottom, zmin+shag*i),
					new Vector3(xmin, ybottom, zmin+shag*i),
				};
			int[] triangles = new int[] 
				{
					0, 1, 2
				};
			// The object stays at the origin, so these vertices are world positions, and later
			// localToWorld transforms return them unchanged for the uncopied triangles.
			Mesh mesh = new Mesh ()
				{
					vertices = vertices,
					triangles = triangles
				};
			mesh.RecalculateNormals(); 
			mesh.RecalculateBounds();
			GameObject newChild = new GameObject(BarKeys.StringTable.qi());
			MeshRenderer meshRenderer = newChild.AddComponent<MeshRenderer>();
			// Every triangle loads all materials under the qj() resources path and takes the
			// first, so at least one must exist there.
			Material[] mats = Resources.LoadAll<Material>(BarKeys.StringTable.qj());
			meshRenderer.material = mats[0];
			MeshCollider MC = newChild.AddComponent<MeshCollider>();
			MC.sharedMesh = mesh;
			newChild.GetComponent<Renderer> ().material.color = new Color(UnityEngine.Random.Range(0.4f, 0.5f), UnityEngine.Random.Range(0.4f, 0.5f), UnityEngine.Random.Range(0.4f, 0.5f) );
			(newChild.AddComponent(typeof(MeshFilter))as MeshFilter).mesh = mesh;	
			newChild.layer = 12;
			newChild.transform.SetParent(SvayObj.transform); // parent
		}
		for(int i=0; i<nY; i++)
		{
			// The other half of the cell: (low x, low z), (high x, low z), (high x, high z),
			// listed as 0, 2, 1 so both halves share one winding.
			Vector3[] vertices = new Vector3[] 
				{     
					new Vector3(xmin-shag, ybottom, zmin-shag+shag*i),
					new Vector3(xmin, ybottom, zmin-shag+shag*i),
					new Vector3(xmin, ybottom, zmin+shag*i) 
				};
			int[] triangles = new int[] 
				{	
					0, 2, 1
				};
			Mesh mesh = new Mesh ()
				{
					vertices = vertices,
					triangles = triangles
				};

			mesh.RecalculateNormals(); 
			mesh.RecalculateBounds();
			GameObject newChild = new GameObject(BarKeys.StringTable.qi());
			MeshRenderer meshRenderer = newChild.AddComponent<MeshRenderer>();
			Material[] mats = Resources.LoadAll<Material>(BarKeys.StringTable.qj());
			meshRenderer.material = mats[0];
			MeshCollider MC = newChild.AddComponent<MeshCollider>();
			MC.sharedMesh = mesh;
			newChild.GetComponent<Renderer> ().material.color = new Color(UnityEngine.Random.Range(0.4f, 0.5f), UnityEngine.Random.Range(0.4f, 0.5f), UnityEngine.Random.Range(0.4f, 0.5f) );
			(newChild.AddComponent(typeof(MeshFilter))as MeshFilter).mesh = mesh;
			newChild.layer = 12;
			newChild.transform.SetParent(SvayObj.transform); // parent
		}

		List<GameObject> ParentegForMatrix = new List<GameObject>();

		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			// The search runs before any copies exist, so only the first column is copied and the
			// copies are not copied again.
			if (gameObject.name.Length > 6 && gameObject.name.Substring (0, 7) == BarKeys.StringTable.qi()) 
			{
				ParentegForMatrix.Add (gameObject);
			}
		}

		foreach (GameObject gameObject in ParentegForMatrix) {
			for (int i = 0; i < nX; i++) {
				// The triangles sit at the origin, so copy i lands shag × (i + 1) to the right at
				// y 0; copy 0 fills the first column inside the box.
				GameObject instans = Instantiate (gameObject,new Vector3(gameObject.transform.position.x + shag * i + shag,0, gameObject.transform.position.z), Quaternion.identity);
				instans.GetComponent<Renderer>().material.color = new Color(UnityEngine.Random.Range(0.4f, 0.5f), UnityEngine.Random.Range(0.4f, 0.5f), UnityEngine.Random.Range(0.4f, 0.5f) );
				instans.name = BarKeys.StringTable.qi();
				instans.transform.SetParent (SvayObj.transform);
			}
		}

		List<Vector2> AllVertices = ParseSupportPoints ();

		// A triangle is destroyed only when none of its three corners is inside the footprint, so
		// triangles crossing the border are kept and the mesh covers the whole edge.
		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gameObject.name.Length > 6 && gameObject.name.Substring (0, 7) == BarKeys.StringTable.qi()) 
			{
				Vector3[] verts = new Vector3[3];
				MeshFilter meshFilter = gameObject.GetComponent <MeshFilter>();
				Matrix4x4 localToWorld = gameObject.transform.localToWorldMatrix;
				for(int j = 0; j < meshFilter.mesh.vertices.Length; j++)
				{
					verts [j] = localToWorld.MultiplyPoint3x4(meshFilter.mesh.vertices[j]); 
				}
				if (IsPointInside(AllVertices, new Vector2 (verts [0].x, verts [0].z)) == false &&
					IsPointInside(AllVertices, new Vector2 (verts [1].x, verts [1].z)) == false &&
					IsPointInside(AllVertices, new Vector2 (verts [2].x, verts [2].z)) == false) 
				{					
					Destroy (gameObject);
				}
			}
		}

		yield return new WaitForSeconds (0.1f);

		// The copy is 3 higher, the height of the strip cubes, so a strip snapped onto a lower
		// corner reaches the matching upper corner. Instantiate renames only the root, so the
		// copied triangles keep their names and later name searches find them with the originals.
		Instantiate (SvayObj, new Vector3 (SvayObj.transform.position.x, SvayObj.transform.position.y + 3, SvayObj.transform.position.z), Quaternion.identity);
		yield return new WaitForSeconds (0.1f);
	}

    /// <summary>
    /// Places strip cubes of 0.1 × 3 × 0.1 every 0.1 along segments, under one new container.
    /// Objects whose name starts with qb() give a level segment from their first child's fields 4–7
    /// at the height in field 1; those starting with pz() give a segment of length field 4 centred
    /// on fields 1, 3 and 2, turned by the angle in field 8. A segment of length L gets
    /// floor(L/0.1) cubes from its first end, so 2.35 gives 23 cubes at 0 through 2.2.
    /// </summary>
    IEnumerator PylonBuilderCoroutine()
    {
        GameObject newSvaiField = new GameObject(BarKeys.StringTable.ewz());
		float stepPylon = 0.1f; // step of pylons

		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			// Names must be 12 to 39 characters; the lower bound keeps Substring(0, 12) in range.
			if (gameObject.name.Length < 40 && gameObject.name.Length > 11 && gameObject.name.Substring (0, 12) == BarKeys.StringTable.qb())
			{
				// Both ends take their y from field 1, so the segment is level.
				List<string> substrings = gameObject.transform.GetChild (0).name.Split(';').ToList();

				float x11 = float.Parse(substrings[4].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float y11 = float.Parse(substrings[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float z11 = float.Parse(substrings[5].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float x22 = float.Parse(substrings[6].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float y22 = float.Parse(substrings[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float z22 = float.Parse(substrings[7].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float DistanceFundamentBet = Vector3.Distance(new Vector3(x11, y11, z11), new Vector3(x22, y22, z22));
				int  countPylon = (int)(DistanceFundamentBet/stepPylon); // count of pylons
				for (int i = 0; i < countPylon; i++) 
				{
					Vector3 intermediateVector = Vector3.Lerp(new Vector3(x11, y11, z11), new Vector3(x22, y22, z22),stepPylon * i / DistanceFundamentBet);
	                GameObject gameObejctSvay = GameObject.CreatePrimitive(PrimitiveType.Cube);
	                gameObejctSvay.name = BarKeys.StringTable.ewy();
	                // Centre y + 1 with height 3 spans from 0.5 below the segment to 2.5 above;
	                // PylonSnapCoroutine later sets the final height.
	                gameObejctSvay.transform.position = new Vector3(intermediateVector.x, intermediateVector.y+1, intermediateVector.z); 
	                gameObejctSvay.transform.localScale = new Vector3(0.1f, 3, 0.1f);
					gameObejctSvay.GetComponent<Renderer> ().material = PylonMat;
			        gameObejctSvay.transform.SetParent(newSvaiField.transform);
				}
			}
			if (gameObject.name.Length < 40 && gameObject.name.Length > 11 && gameObject.name.Substring (0, 12) == BarKeys.StringTable.pz())
			{
				List<string> substrings = gameObject.transform.GetChild (1).name.Split(';').ToList();
				string textOnSvayOnJelezo = substrings[0].Replace(',','.');
				float widthSuggestX = float.Parse(substrings[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float widthSuggestY = float.Parse(substrings[3].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000; 
				float widthSuggestZ = float.Parse(substrings[2].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float shagSvaiNaJelezo = float.Parse(substrings[8].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat);
				float radiusSvayNaJelezo = float.Parse(substrings[4].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				Vector3 svayX1 = new Vector3 (widthSuggestX, widthSuggestY, widthSuggestZ);
				Vector3 svayX2 = new Vector3 (widthSuggestX, widthSuggestY, widthSuggestZ);
				float polovinaShagaVektor = radiusSvayNaJelezo / 2;
				// Adding 90° turns the field 8 angle perpendicular, and sin and cos give the x and
				// z parts, so angle 0 spreads the segment along x. Example: length 650 puts the
				// ends 0.325 either side of the centre and gives 6 cubes.
				float angleshagaSvayNaJelezoRule = (shagSvaiNaJelezo + 90) * Mathf.Deg2Rad; // perpendicular
				svayX1.x = svayX1.x + (Mathf.Sin (angleshagaSvayNaJelezoRule) * polovinaShagaVektor);
				svayX1.z = svayX1.z + (Mathf.Cos (angleshagaSvayNaJelezoRule) * polovinaShagaVektor);

				svayX2.x = svayX2.x + (Mathf.Sin (angleshagaSvayNaJelezoRule) * -polovinaShagaVektor);
				svayX2.z = svayX2.z + (Mathf.Cos (angleshagaSvayNaJelezoRule) * -polovinaShagaVektor);

				float DistanceFundamentBet = Vector3.Distance(svayX1, svayX2);
				float verticalZ = float.Parse(substrings[6].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float ybottom2 = BoundBox.transform.localScale.y;
				int  countPylon = (int)(DistanceFundamentBet/stepPylon); // count of pylons
				for (int i = 0; i < countPylon; i++) 
				{
					Vector3 intermediateVector = Vector3.Lerp(svayX1, svayX2,stepPylon * i / DistanceFundamentBet);
					GameObject gameObejctSvay = GameObject.CreatePrimitive(PrimitiveType.Cube);
					gameObejctSvay.name = BarKeys.StringTable.ewy();
					gameObejctSvay.transform.position = new Vector3(intermediateVector.x, intermediateVector.y+1, intermediateVector.z); 
					gameObejctSvay.transform.localScale = new Vector3(0.1f, 3, 0.1f);
					gameObejctSvay.GetComponent<Renderer> ().material = PylonMat;
					gameObejctSvay.transform.SetParent(newSvaiField.transform);
				}
			}
		}

		yield return new WaitForSeconds (0.1f);
    }

    /// <summary>
    /// Lays pile cubes in pairs along the same qb() segments PylonBuilderCoroutine reads, into a
    /// new container that PlacementResetCoroutine later merges grid piles into. Stations run at
    /// spacing PredicateShag from half a spacing before the first end; each station puts two cubes
    /// half a spacing to either side, hanging depth/2 below the segment height. trendosis holds
    /// every placed centre, and a cube is skipped when one lies closer than MinimumShag, which also
    /// thins pairs where segments meet.
    /// </summary>
    IEnumerator LinePileCoroutine()
    {
        GameObject newSvaiField = new GameObject(BarKeys.StringTable.exc());

        List<Vector3> trendosis = new List<Vector3> ();
		trendosis.Add (new Vector3(0, -100 , 0));

        float A = float.Parse(SizeXInput.text.Trim()) / 1000; // A from Canvas m
        float B = float.Parse(SizeYInput.text.Trim()) / 1000; // B from Canvas m
        float PredicateShag = float.Parse(PredShag.text.Trim()) / 1000; // PredicateShag from Canvas m
        float MinimumShag = float.Parse(MShag.text.Trim()) / 1000; // MinimumShag from Canvas m
		float depthSvaiy = float.Parse(glubina.text.Trim ()) / 1000;

		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gameObject.name.Length < 40 && gameObject.name.Length > 11 && gameObject.name.Substring (0, 12) == BarKeys.StringTable.qb())
			{
				List<string> substrings = gameObject.transform.GetChild (0).name.Split(';').ToList();

				float x11 = float.Parse(substrings[4].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float y11 = float.Parse(substrings[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float z11 = float.Parse(substrings[5].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float x22 = float.Parse(substrings[6].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float y22 = float.Parse(substrings[1].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float z22 = float.Parse(substrings[7].Replace(',', '.'), CultureInfo.InvariantCulture.NumberFormat) / 1000;
				float DistanceFundamentBet = Vector3.Distance(new Vector3(x11, y11, z11), new Vector3(x22, y22, z22));
				int countOfInstantiateSvayObj = (int)(DistanceFundamentBet / PredicateShag); // count of svay obj
				List<Vector3> pointsBase = new List<Vector3>();

				for (int u = 0; u < 3; u++) // Assemble one "q"
				{
					Vector3 intermediateVector = Vector3.Lerp (new Vector3 (x11, y11, z11), new Vector3 (x22, y22, z22), PredicateShag * u / DistanceFundamentBet);
					pointsBase.Add (intermediateVector);
				}
				// FirstPylon is half a spacing along the segment, ForIterPyl the first end moved
				// back by it, and DestIter the distance to the far end pushed out by the same
				// half, L + spacing, so the factor PredicateShag·u/DestIter steps one spacing per
				// u. Vector3.Lerp clamps to 0..1, so for a segment shorter than a spacing
				// FirstPylon is half the segment instead.
				Vector3 FirstPylon = (pointsBase[1] - pointsBase[0])/2; // point for further determinations the "q" of pylons
				Vector3 ForIterPyl = pointsBase[0]-FirstPylon; // point for further determinations the first obj on ly
				float DestIter = Vector3.Distance(ForIterPyl, new Vector3 (x22, y22, z22) + FirstPylon); // This is point + distance for iteration of pylons
				// First case: remainder r = L − count·spacing in [0, 0.5) gives count + 2
				// stations. Example: L 3.1, spacing 600: count 5, r 0.1, seven stations at −0.3,
				// 0.3 … 3.3 along the segment.
				if (DistanceFundamentBet - (countOfInstantiateSvayObj * PredicateShag) >= 0 && DistanceFundamentBet - (countOfInstantiateSvayObj * PredicateShag) < 0.5f) 
				{
					countOfInstantiateSvayObj = countOfInstantiateSvayObj + 1;
					for (int u = 0; u < countOfInstantiateSvayObj + 1; u++) 
					{
						Vector3 instansePylon = Vector3.Lerp (ForIterPyl,
							                         new Vector3 (x22, y22, z22) + FirstPylon,
                                                     PredicateShag * u / DestIter); // interstitial between points	
						Vector3 dirPyl = new Vector3 (x22, y22, z22) + FirstPylon; 
						// The side direction is the horizontal cross of the station-to-far-point
						// vector with down. Where a station lands on that far point the vector is
						// zero, Unity's Normalize leaves it zero, and both cubes fall on the
						// station itself.
						Vector3 Calculation = Vector3.Cross (instansePylon - dirPyl, Vector3.down);
						Calculation.Normalize ();
						Vector3 rayP1 = (PredicateShag / 2) * Calculation + instansePylon; 
						Vector3 rayP2 = -(PredicateShag / 2) * Calculation + instansePylon; 
						int count1 = 0; 
						foreach (Vector3 SvayMinim in trendosis) {
							// Distances are taken to the cube centre, depth/2 below the station,
							// the same form stored in trendosis.
							if (Vector3.Distance(SvayMinim, new Vector3 (rayP1.x, rayP1.y- depthSvaiy / 2, rayP1.z)) < MinimumShag) {
								count1++;
							}
						}
						if (count1 == 0) 
						{
							GameObject instans = GameObject.CreatePrimitive(PrimitiveType.Cube); 
							instans.name = BarKeys.StringTable.exb(); 
							instans.transform.position = new Vector3 (rayP1.x, rayP1.y - depthSvaiy / 2, rayP1.z);
							instans.transform.localScale = new Vector3 (A, depthSvaiy, B);
							instans.GetComponent<Renderer> ().material = PylonMat;
							instans.transform.SetParent (newSvaiField.transform);
							trendosis.Add (new Vector3 (rayP1.x, rayP1.y - depthSvaiy / 2, rayP1.z));
						}
						int count2 = 0; 
						foreach (Vector3 SvayMinim in trendosis) {
							if (Vector3.Distance(SvayMinim, new Vector3 (rayP2.x, rayP2.y-depthSvaiy/2, rayP2.z)) < MinimumShag) {
								count2++;
							}
						}
						if (count2 == 0) 
						{
							GameObject instans = GameObject.CreatePrimitive(PrimitiveType.Cube); 
							instans.name = BarKeys.StringTable.exb();
							instans.transform.position = new Vector3 (rayP2.x, rayP2.y-depthSvaiy/2, rayP2.z);
							instans.transform.localScale = new Vector3 (A, depthSvaiy, B);
							instans.GetComponent<Renderer> ().material = PylonMat;
							instans.transform.SetParent (newSvaiField.transform);
							trendosis.Add (new Vector3 (rayP2.x, rayP2.y - depthSvaiy / 2, rayP2.z));
						}
					}	
				}
				// Second case: r in (0.5, 5) gives count + 3 stations reaching toward L + 1.5
				// spacings; r of exactly 0.5, or 5 and above, matches neither case and the segment
				// gets no piles. Example: L 3.7, spacing 1000: count 3, r 0.7, stations at −0.5
				// through 4.5.
				countOfInstantiateSvayObj = (int)(DistanceFundamentBet / PredicateShag); // count of svay obj
				float DestIter2 = Vector3.Distance(ForIterPyl, new Vector3 (x22, y22, z22) + FirstPylon*2);

				if (DistanceFundamentBet - (countOfInstantiateSvayObj * PredicateShag) > 0.5f && DistanceFundamentBet - (countOfInstantiateSvayObj * PredicateShag) < 5) 
				{
					countOfInstantiateSvayObj = countOfInstantiateSvayObj + 1;
					for (int u = 0; u < countOfInstantiateSvayObj+2; u++) // + 2 for normal border
					{
						Vector3 forFPylonC = Vector3.Lerp (ForIterPyl,
							new Vector3 (x22, y22, z22) + FirstPylon*2,
                                                     PredicateShag * u / DestIter2); // given interstitial between points	
						// The side direction still aims at the far end plus half a spacing;
						// stations past that point flip it, which swaps the two sides but leaves
						// the pair where it is.
						Vector3 dir = new Vector3 (x22, y22, z22) + FirstPylon; 
						Vector3 Cross = Vector3.Cross (forFPylonC - dir, Vector3.down);
						Cross.Normalize ();
						Vector3 r1 = (PredicateShag / 2) * Cross + forFPylonC; 
						Vector3 r2 = -(PredicateShag / 2) * Cross + forFPylonC; 
						int count1 = 0; 
						foreach (Vector3 SvayMinim in trendosis) {
							if (Vector3.Distance(SvayMinim, new Vector3 (r1.x, r1.y-depthSvaiy/2, r1.z)) < MinimumShag) {
								count1++;
							}
						}
						if (count1 == 0) 
						{
							GameObject instans = GameObject.CreatePrimitive(PrimitiveType.Cube); 
							instans.name = BarKeys.StringTable.exb(); 
							instans.transform.position = new Vector3 (r1.x, r1.y-depthSvaiy/2, r1.z);
							instans.transform.localScale = new Vector3 (A, depthSvaiy, B); 
							instans.GetComponent<Renderer> ().material = PylonMat;
							instans.transform.SetParent (newSvaiField.transform);
							trendosis.Add (new Vector3(r1.x, r1.y - depthSvaiy / 2, r1.z));
						}
						int count2 = 0; 
						foreach (Vector3 tr in trendosis) {
							if (Vector3.Distance(tr, new Vector3 (r2.x, r2.y - depthSvaiy / 2, r2.z)) < MinimumShag) {
								count2++;
							}
						}
						if (count2 == 0) 
						{
							GameObject instans = GameObject.CreatePrimitive(PrimitiveType.Cube); 
							instans.name = BarKeys.StringTable.exb(); 
							instans.transform.position = new Vector3 (r2.x, r2.y-depthSvaiy/2, r2.z);
							instans.transform.localScale = new Vector3 (A, depthSvaiy, B); 
							instans.GetComponent<Renderer> ().material = PylonMat;
							instans.transform.SetParent (newSvaiField.transform);
							trendosis.Add (new Vector3(r2.x, r2.y - depthSvaiy / 2, r2.z));
						}
					}	
				}
			}
		}
		yield return new WaitForSeconds(0.1f);
    }

	/// <summary>
	/// Builds and solves a finite-element model from the scene, then publishes the results. Slab
	/// triangles become TriangleElements with thickness equal to the box height, each strip cube a
	/// bar from its bottom to its top, and each pile a bar from its top to a node 1 mm below, which
	/// is fully fixed. Nodes are matched by coordinates rounded to four decimals, with Unity's y as
	/// the model's Z. Afterwards the reaction at each fixed node is stored, labelled and summed,
	/// and the Iterator counter is raised.
	/// </summary>
	IEnumerator SolverCoroutine()
	{
        Debug.Log(BarKeys.StringTable.exd());
        // The wait gives coroutines started in the same frame, such as the snaps that move cubes
        // after 0.1 s, time to finish before positions are read.
        yield return new WaitForSeconds (1f);
        float glubinaSvai = float.Parse(glubina.text.Trim()) / 1000;
		Model mymodel = new Model (); // 3D Matrix temp
		double nesushaiPlity = double.Parse(NnaPlitu.text.Trim());
		double chisloEtgaey = double.Parse (NumEtagey.text.Trim ());
		float etaga = float.Parse (Hetaga.text.Trim ()) / 1000;
		float top = BoundBox.transform.position.y;
		float height = BoundBox.transform.localScale.y; 
		System.DateTime start = System.DateTime.UtcNow; // time start
		List<Vector3> MagicSvay = new List<Vector3> ();
		List<Vector3> AllPointsVert = new List<Vector3> ();
		List<GameObject> PylonObj = new List<GameObject>();
		GameObject G = GameObject.Find(BarKeys.StringTable.qh());

		// This pass collects every node position: three corners per slab triangle and, for each
		// pile, a point 1 mm below its top, which MagicSvay also keeps as that pile's support
		// point.
		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)) {
			if (gameObject.name == BarKeys.StringTable.qi()) 
			{
				MeshFilter MCCH = gameObject.GetComponent <MeshFilter>();
				Matrix4x4 localCHToWorld = gameObject.transform.localToWorldMatrix;
				for (int j = 0; j < MCCH.mesh.vertices.Length; j++) {
					Vector3 AllPointsVert_WorldCoordinateVert = localCHToWorld.MultiplyPoint3x4 (MCCH.mesh.vertices [j]);
					// Rounding to four decimals through decimal makes corners that neighbouring
					// triangles compute with float noise equal, so Distinct below merges them into
					// one node.
					decimal xxe51 = System.Math.Round((decimal)AllPointsVert_WorldCoordinateVert.x, 4, MidpointRounding.AwayFromZero); // round all particles
					decimal yyeo1 = System.Math.Round((decimal)AllPointsVert_WorldCoordinateVert.y, 4, MidpointRounding.AwayFromZero);
					decimal zzen1 = System.Math.Round((decimal)AllPointsVert_WorldCoordinateVert.z, 4, MidpointRounding.AwayFromZero);
					AllPointsVert.Add (new Vector3 ((float)xxe51, (float)yyeo1, (float)zzen1)); // convering round
				}
				PylonObj.Add (gameObject);
			}

			// preparing pylon
			if (gameObject.name == BarKeys.StringTable.exb())  
			{
				decimal xx151 = System.Math.Round((decimal)gameObject.transform.position.x, 4, MidpointRounding.AwayFromZero);//round
				decimal yy111 = System.Math.Round((decimal)gameObject.transform.position.y + ((decimal)(gameObject.transform.localScale.y / 2)) - 0.001M, 4, MidpointRounding.AwayFromZero);
				decimal zz131 = System.Math.Round((decimal)gameObject.transform.position.z, 4, MidpointRounding.AwayFromZero);
				AllPointsVert.Add (new Vector3 ((float)xx151, (float)yy111, (float)zz131)); //convering round

				MagicSvay.Add (new Vector3 ((float)xx151, (float)yy111, (float)zz131)); //convering round
			}
		}

		TimeSpan end1 = System.DateTime.UtcNow - start; // time res
		int difference1 = (int)end1.TotalSeconds; // diff
		UnityEngine.Debug.Log (difference1 + BarKeys.StringTable.exe()); // output diff
		System.DateTime start1 = System.DateTime.UtcNow; //time start

		// Node takes (x, z, y), so the model's Z is Unity's height and loads along −Z act
		// downward. The label joins the three coordinates as text and is the key elements use to
		// find their nodes.
		foreach (Vector3 vecto in AllPointsVert.Distinct().ToArray()) // build points
		{
           	mymodel.Nodes.Add(new BriefFiniteElementNet.Node(vecto.x, vecto.z, vecto.y) { Label = vecto.x.ToString()+ vecto.z.ToString() + vecto.y.ToString() });
		}
		TimeSpan end11 = System.DateTime.UtcNow - start1; // time end 
		int difference11 = (int)end11.TotalSeconds; // diff
        UnityEngine.Debug.Log (difference11 + BarKeys.StringTable.exf());// output diff
 
		System.DateTime start2 = System.DateTime.UtcNow; // time start
		BriefFiniteElementNet.Materials.UniformIsotropicMaterial element_Pylon_Material = BriefFiniteElementNet.Materials.UniformIsotropicMaterial.CreateFromYoungPoisson (30000000000, 0.16); // material
        // Shell thickness is the box height; the material with E 3×10¹⁰ and Poisson ratio 0.16 and
        // this section are shared by every triangle.
        UniformParametric2DSection element_Pylon_Section = new UniformParametric2DSection (height); // SectionParams
		GameObject[] PylonObjArray = PylonObj.ToArray ();

		for (int i = 0; i < PylonObjArray.Length; i++) 
		{
			Vector3[] vertices = new Vector3[3];
			MeshFilter meshFilter = PylonObjArray [i].GetComponent<MeshFilter> ();
			Matrix4x4 localToWorld = PylonObjArray [i].transform.localToWorldMatrix;
			for (int j = 0; j < meshFilter.mesh.vertices.Length; j++) {
				vertices[j] = localToWorld.MultiplyPoint3x4(meshFilter.mesh.vertices[j]);
			}

            TriangleElement element_Pylon = new TriangleElement ()
            {
                Material = element_Pylon_Material,
                Section = element_Pylon_Section,
            };
            // VERT
            element_Pylon.Nodes [0] = mymodel.Nodes [vertices [0].x.ToString(BarKeys.StringTable.exg()) + vertices [0].z.ToString(BarKeys.StringTable.exg()) + vertices [0].y.ToString(BarKeys.StringTable.exg())];
			element_Pylon.Nodes [1] = mymodel.Nodes [vertices [1].x.ToString(BarKeys.StringTable.exg()) + vertices [1].z.ToString(BarKeys.StringTable.exg()) + vertices [1].y.ToString(BarKeys.StringTable.exg())];
			element_Pylon.Nodes [2] = mymodel.Nodes [vertices [2].x.ToString(BarKeys.StringTable.exg()) + vertices [2].z.ToString(BarKeys.StringTable.exg()) + vertices [2].y.ToString(BarKeys.StringTable.exg())];

			mymodel.Elements.Add (element_Pylon);
		}
		TimeSpan end2 = System.DateTime.UtcNow - start2;
		int difference2 = (int)end2.TotalSeconds;
        UnityEngine.Debug.Log (difference2 + BarKeys.StringTable.exh());
		System.DateTime start3 = System.DateTime.UtcNow;
		int n_line = 0;
		// for Beams Constructs col1
		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
		{
			if (gameObject.name == BarKeys.StringTable.ewy()) // rostverk
			{
				// Strip ends are the cube centre ± half its height, rounded as the nodes are, so
				// they equal the lower and upper corners the strip snap placed the cube between.
				decimal xvert1 = System.Math.Round((decimal)gameObject.transform.position.x, 4, MidpointRounding.AwayFromZero);
				decimal yvert1 = System.Math.Round((decimal)gameObject.transform.position.y - ((decimal)(gameObject.transform.localScale.y / 2)), 4, MidpointRounding.AwayFromZero);
				decimal zvert1 = System.Math.Round((decimal)gameObject.transform.position.z, 4, MidpointRounding.AwayFromZero);
				decimal xvert2 = System.Math.Round((decimal)gameObject.transform.position.x, 4, MidpointRounding.AwayFromZero);
				decimal yvert2 = System.Math.Round((decimal)gameObject.transform.position.y + ((decimal)(gameObject.transform.localScale.y / 2)), 4, MidpointRounding.AwayFromZero); // round
				decimal zvert2 = System.Math.Round((decimal)gameObject.transform.position.z, 4, MidpointRounding.AwayFromZero); 
				string label1 = BarKeys.StringTable.hh();
				string label2 = BarKeys.StringTable.hh();
				foreach (BriefFiniteElementNet.Node node in mymodel.Nodes)
				{
					// Labels start as hh() and are replaced when a node with exactly these
					// coordinates is found.
					if (node.Location.X == (float)(float)xvert1 && node.Location.Y == (float)(float)zvert1 && node.Location.Z == (float)(float)yvert1)
					{
						label1 = node.Label;
					}
					if (node.Location.X == (float)(float)xvert2 && node.Location.Y == (float)(float)zvert2 && node.Location.Z == (float)(float)yvert2)
					{
						label2 = node.Label;
						// Load on the strip's top node. Example: floor height 3000, strip z scale
						// 0.1 and 5 floors give 3 × 0.2 × 0.1 × 2500 × 1.1 × 9.81 × 5 ≈ 8093
						// downward; a node shared by two strips gets it twice.
						double pGRILLAG = etaga * 0.2 * gameObject.transform.localScale.z * 2500d * 1.1 * 9.81 * chisloEtgaey;

                        BriefFiniteElementNet.NodalLoad topLoad = new BriefFiniteElementNet.NodalLoad(new BriefFiniteElementNet.Force(0, 0, -pGRILLAG, 0, 0, 0));
						node.Loads.Add(topLoad);
					}
				}

                BriefFiniteElementNet.Materials.UniformIsotropicMaterial element_Beam_Material = BriefFiniteElementNet.Materials.UniformIsotropicMaterial.CreateFromYoungPoisson(30000000000, 0.16);
				// Arguments are the bar's area and its two second moments, 100000, 1000000 and
				// 1000000, with E 3×10¹⁰ shared with the shells.
				UniformParametric1DSection element_Beam_Section = new UniformParametric1DSection (100000, 1000000, 1000000);
				BarElement element_Beam = new BarElement(mymodel.Nodes[label1], mymodel.Nodes[label2]) {Label = BarKeys.StringTable.exi() + n_line.ToString(), Material = element_Beam_Material, Section = element_Beam_Section};
                mymodel.Elements.Add (element_Beam); //BUILD 

				n_line++;
			}
		}
		TimeSpan end3 = System.DateTime.UtcNow - start3;
		int difference3 = (int)end3.TotalSeconds;
        UnityEngine.Debug.Log (difference3 + BarKeys.StringTable.exj());
		System.DateTime start31 = System.DateTime.UtcNow;
		int n_pylon = 0;
		// for pile bars
		foreach (GameObject gameObject in FindObjectsByType<GameObject> (FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
		{
			// Each pile bar joins its top, which SectionSnapCoroutine put on a slab corner, to the
			// node 1 mm below it.
			if (gameObject.name == BarKeys.StringTable.exb())
			{
				decimal xtop = System.Math.Round((decimal)gameObject.transform.position.x, 4, MidpointRounding.AwayFromZero);
				decimal ytop = System.Math.Round((decimal)gameObject.transform.position.y + ((decimal)(gameObject.transform.localScale.y / 2)), 4, MidpointRounding.AwayFromZero);
				decimal ztop = System.Math.Round((decimal)gameObject.transform.position.z, 4, MidpointRounding.AwayFromZero);
				decimal xlow = System.Math.Round((decimal)gameObject.transform.position.x, 4, MidpointRounding.AwayFromZero);
				decimal ylow = System.Math.Round((decimal)gameObject.transform.position.y + ((decimal)(gameObject.transform.localScale.y / 2)) - 0.001M, 4, MidpointRounding.AwayFromZero);
				decimal zlow = System.Math.Round((decimal)gameObject.transform.position.z, 4, MidpointRounding.AwayFromZero);
				string labelTop = BarKeys.StringTable.hh();
				string labelLow = BarKeys.StringTable.hh();
				foreach (BriefFiniteElementNet.Node node in mymodel.Nodes)
				{
					if (node.Location.X == (float)xtop && node.Location.Y == (float)ztop && node.Location.Z == (float)ytop)
					{
						labelTop = node.Label;
					}
					if (node.Location.X == (float)xlow && node.Location.Y == (float)zlow && node.Location.Z == (float)ylow)
					{
						labelLow = node.Label;
					}
				}

                // E of 4×10⁸ with the same Poisson ratio; every pile bar shares this material and
                // section.
                BriefFiniteElementNet.Materials.UniformIsotropicMaterial element_Pile_Material = BriefFiniteElementNet.Materials.UniformIsotropicMaterial.CreateFromYoungPoisson(400000000, 0.16);
				UniformParametric1DSection element_Pile_Section = new UniformParametric1DSection (0.09, 0.000675, 0.000675);
				BarElement element_Pile = new BarElement(mymodel.Nodes[labelTop], mymodel.Nodes[labelLow]) {Label = BarKeys.StringTable.exk() + n_pylon.ToString(), Material = element_Pile_Material, Section = element_Pile_Section};
                mymodel.Elements.Add (element_Pile);

				n_pylon++;
			}
		}
		TimeSpan end31 = System.DateTime.UtcNow - start31;
		int difference31 = (int)end31.TotalSeconds;
        UnityEngine.Debug.Log (difference31 + BarKeys.StringTable.exl());
        yield return new WaitForSeconds (0.1f);


        System.DateTime start4 = System.DateTime.UtcNow;

        // For each node on a pile's axis, the node at the stored support height gets all six
        // degrees of freedom fixed, and the one 1 mm higher, the pile top, gets only its X and Y
        // translations fixed. The reaction at the fixed lower node is later read as the pile
        // force.
        foreach (BriefFiniteElementNet.Node node in mymodel.Nodes)
        {
            foreach (Vector3 buk in MagicSvay)
            {
                if (node.Location.X == buk.x && node.Location.Y == buk.z)
                {
                    if (node.Location.Z == buk.y)
                    {
                        node.Constraints = new BriefFiniteElementNet.Constraint(BriefFiniteElementNet.DofConstraint.Fixed, BriefFiniteElementNet.DofConstraint.Fixed, BriefFiniteElementNet.DofConstraint.Fixed, BriefFiniteElementNet.DofConstraint.Fixed, BriefFiniteElementNet.DofConstraint.Fixed, BriefFiniteElementNet.DofConstraint.Fixed);
                    }
                    if (node.Location.Z == buk.y+0.001)
                    {
                        node.Constraints = new BriefFiniteElementNet.Constraint(BriefFiniteElementNet.DofConstraint.Fixed, BriefFiniteElementNet.DofConstraint.Fixed, BriefFiniteElementNet.DofConstraint.Released, BriefFiniteElementNet.DofConstraint.Released, BriefFiniteElementNet.DofConstraint.Released, BriefFiniteElementNet.DofConstraint.Released);
                    }
                }
            }
		}
		TimeSpan end4 = System.DateTime.UtcNow - start4;
        int difference4 = (int)end4.TotalSeconds;
        UnityEngine.Debug.Log (difference4 + BarKeys.StringTable.exm());

        // Upper-layer load per node: NnaPlitu × 9.81 × floors × 0.2 × 0.2; NnaPlitu 500 and 5
        // floors give 981, applied along −Z.
        double magicPPylon = nesushaiPlity * 9.81 * chisloEtgaey * 0.2 * 0.2;
        UnityEngine.Debug.Log (magicPPylon + BarKeys.StringTable.exn());
        // Example: height 0.3 and NnaPlitu 500 give 0.3 × 2500 × 1.1 × 9.81 × 0.04 + 500 ×
        // 9.81 × 0.04 ≈ 323.7 + 196.2 per lower-layer node.
        double totalValue = height * 2500f * 1.1 * 9.81 * 0.2 * 0.2 + nesushaiPlity * 9.81 * 0.2 * 0.2;
		BriefFiniteElementNet.NodalLoad topLoad1 = new BriefFiniteElementNet.NodalLoad(new BriefFiniteElementNet.Force(0, 0, -magicPPylon, 0, 0, 0));
        BriefFiniteElementNet.NodalLoad topLoad2 = new BriefFiniteElementNet.NodalLoad(new BriefFiniteElementNet.Force(0, 0, -totalValue, 0, 0, 0));
        
        // Needs at least one active strip cube. up and down come from the first one Find returns,
        // and every node at exactly those heights gets the matching load, whatever its x and z,
        // pile tops on the lower layer included.
        GameObject MagicPylon = GameObject.Find (BarKeys.StringTable.ewy());
		List<double> pushlist1 = new List<double> ();
        decimal up = System.Math.Round((decimal)MagicPylon.transform.position.y + ((decimal)(MagicPylon.transform.localScale.y / 2)), 4, MidpointRounding.AwayFromZero);//up pushed
		foreach (BriefFiniteElementNet.Node node in mymodel.Nodes) {				
			if (node.Location.Z == (float)(float)up)
			{
				node.Loads.Add (topLoad1);
				pushlist1.Add (magicPPylon);
			}	
		}
        decimal down = System.Math.Round((decimal)MagicPylon.transform.position.y - ((decimal)(MagicPylon.transform.localScale.y / 2)), 4, MidpointRounding.AwayFromZero);//down pushed
		foreach (BriefFiniteElementNet.Node node in mymodel.Nodes) {				
			if (node.Location.Z == (float)(float)down)
			{
				node.Loads.Add (topLoad2);
				pushlist1.Add (totalValue);
			}	
		}
		// pushlist1 only adds up the applied values for this log line.
		UnityEngine.Debug.Log (pushlist1.Sum() + BarKeys.StringTable.exo());
		string ValOFEl = BarKeys.StringTable.exp();
		int ValOfEls = mymodel.Elements.Count();
		UnityEngine.Debug.Log (ValOFEl + ValOfEls + BarKeys.StringTable.exq());
		yield return new WaitForSeconds (0.1f);
        System.DateTime start5 = System.DateTime.UtcNow;
        // Solve runs inside this frame, so the frame stalls for the solve time logged below.
        mymodel.Solve (BuiltInSolverType.ConjugateGradient);
        TimeSpan end5 = System.DateTime.UtcNow - start5;
        int difference5 = (int)end5.TotalSeconds;
        UnityEngine.Debug.Log (difference5 + BarKeys.StringTable.exr());
        yield return new WaitForSeconds (0.1f);
        // Fresh lists replace the previous solve's, which FilterResultsCoarse has already used in
        // this round.
        GlobalZapasNesushagoi = new List<double>();
        endWhitePoints = new List<Vector3>();

        GameObject cube_text = new GameObject(BarKeys.StringTable.dt());
		
        foreach (BriefFiniteElementNet.Node node in mymodel.Nodes)
		{
			foreach (Vector3 NewAllPointsVert in MagicSvay)
			{
				if (node.Location.X == NewAllPointsVert.x && node.Location.Y == NewAllPointsVert.z && node.Location.Z == NewAllPointsVert.y)
				{				
					BriefFiniteElementNet.Force resultZapasNesachi = node.GetSupportReaction ();
					// Reactions are divided by 9800 and rounded to two decimals: Fz 19600 gives 2.
					double Fz = System.Math.Round((double)resultZapasNesachi.Fz / 9800, 2);
					double Mx = System.Math.Round((double)resultZapasNesachi.Mx / 9800, 2); 
					double My = System.Math.Round((double)resultZapasNesachi.My / 9800, 2); 
					GlobalZapasNesushagoi.Add(Fz);
					endWhitePoints.Add(NewAllPointsVert);
                    float ybottom = BoundBox.transform.position.y;
                    float heightMo = BoundBox.transform.localScale.y;
                    // The label sits 0.01 above the box's top face at the pile's x and z (model Y
                    // is scene z), under the dt() group that IterationCoroutine destroys before
                    // each round.
                    CreateLabel(BarKeys.StringTable.dt(), BarKeys.StringTable.exs()+ Fz.ToString(), new Vector3 ((float)node.Location.X, ybottom + heightMo / 2+ 0.01f, (float)node.Location.Y), 0.015f, new Color(0, 0, 0), 0, cube_text, 0);
				}
			}
		}
		// Max and Min throw on an empty list, so at least one pile support node must have been
		// matched.
		MaxText.text = GlobalZapasNesushagoi.Max ().ToString(); 
		MinText.text = GlobalZapasNesushagoi.Min ().ToString(); 
		CountSvai.text = GlobalZapasNesushagoi.Count ().ToString();
		List<float> zenitchisloSobake = new List<float> ();
		// Only bars whose label starts with exk() are piles. For a TriangleElement the as cast
		// gives null, reading Label then throws, and the empty catch skips it.
		foreach (BriefFiniteElementNet.Element element in mymodel.Elements) {
			try {
				BarElement abobus = element as BarElement;
				if (abobus.Label.Length > 3 && abobus.Label.Substring(0, 4) == BarKeys.StringTable.exk()) {
					// Forces are read at the library position 0.999999999, near one end of the
					// bar; only Fx divided by 10 enters the logged sum.
					float zenitchi1 = (float)abobus.GetExactInternalForceAt (0.999999999).Fx / 10;
					float zenitchi2 = (float)abobus.GetExactInternalForceAt (0.999999999).Fy / 10; 
					float zenitchi3 = (float)abobus.GetExactInternalForceAt (0.999999999).Fz / 10; 
					float zenitchi4 = (float)abobus.GetExactInternalForceAt (0.999999999).Mx / 10; 
					float zenitchi5 = (float)abobus.GetExactInternalForceAt (0.999999999).My / 10; 
					float zenitchi6 = (float)abobus.GetExactInternalForceAt (0.999999999).Mz / 10; 
					zenitchisloSobake.Add (zenitchi1);
				}
			}catch{
			}
		}
		float summAllZenitchi = zenitchisloSobake.Sum ();
        Debug.Log(summAllZenitchi + BarKeys.StringTable.ext());
		// Raising the counter is the signal IterationCoroutine polls for to start its next round.
		int vcurrent = int.Parse (Iterator.text.Trim());
		Iterator.text = (vcurrent + 1).ToString ();
		SumMass.text = GlobalZapasNesushagoi.Sum ().ToString();
        float costAllSwai = float.Parse (costSvai.text.Trim());
        float costRobotSwa = float.Parse (costRabotaSvai.text.Trim());
        // Cost is depth × pile count × (pile cost + work cost): depth 12000, 40 piles and costs
        // 100 and 50 give 12 × 40 × 150 = 72000.
        float StoimostAll = glubinaSvai * GlobalZapasNesushagoi.Count () * (costAllSwai + costRobotSwa);
		// No decimals, and the group separator is whatever ehy() returns.
		var instance = new System.Globalization.NumberFormatInfo() { NumberGroupSeparator = BarKeys.StringTable.ehy(), NumberDecimalDigits = 0 };
		StoimostItogo.text = StoimostAll.ToString(BarKeys.StringTable.exu(), instance);
        UnityEngine.Debug.Log (BarKeys.StringTable.exv());
	}

	/// <summary>
	/// Starts a full run: resets progress, empties the result lists so the first filter removes
	/// nothing, builds the layout through PreProcessor, then starts the round loop.
	/// </summary>
	public void iterator()
	{
		ProgressSlider.SetValues(0f,0f);
        GlobalZapasNesushagoi.Clear();
        endWhitePoints.Clear();
        Resources.UnloadUnusedAssets ();
		PreProcessor();
        StartCoroutine (IterationCoroutine());
        Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Drives the rounds by polling the Iterator counter about once a second. local counts rounds
	/// started here and a round starts when the counter equals it; local rises before the solver
	/// starts, so during a solve it is one ahead and nothing new starts until SolverCoroutine
	/// raises the counter. When the counter reaches NumIter, the layout containers are destroyed,
	/// progress is set to full and the panel is hidden.
	/// </summary>
	IEnumerator IterationCoroutine()
	{
		int local = 0;
		// The counter is reset to the text cl() returns, which must parse as an integer on the
		// next poll.
		Iterator.text = BarKeys.StringTable.cl(); 
		int itera = int.Parse (NumIter.text.Trim());

		// The coroutine ends after 999999 polls even if the counter never reaches NumIter.
		for (int i = 1; i < 1000000; i++) 
		{
			// The counter is read before the wait and compared after it, so a change during the
			// wait is acted on at the next poll.
			int cyrNewIterators = int.Parse (Iterator.text.Trim());

			yield return new WaitForSeconds (1.0f); // wait a second for start control

			if (cyrNewIterators == itera) 
			{
				Destroy (GameObject.Find (BarKeys.StringTable.qh())); 
				Destroy (GameObject.Find (BarKeys.StringTable.exw()));
				Destroy (GameObject.Find (BarKeys.StringTable.ewz()));
				ProgressSlider.SetValues(0f, 1f);
				yield return new WaitForSeconds (1.0f);
				SolvSvaiPanel.SetActive (false);
				yield break;
			}

			if (local == cyrNewIterators) 
			{	
				yield return new WaitForSeconds (0.1f);
				// Labels from the previous solve are removed before the filter and the new solve.
				Destroy (GameObject.Find (BarKeys.StringTable.dt()));
				yield return new WaitForSeconds (0.1f);
				yield return new WaitForSeconds (0.1f);

				local++;	
				yield return new WaitForSeconds(0.5f);
				// The filter works on the previous solve's lists; on the first round they are
				// empty and nothing is removed.
				FilterResultsCoarse ();
				yield return new WaitForSeconds (0.5f);
				RunSolver ();
				yield return new WaitForSeconds (0.1f);
				// Each round adds 1/(NumIter + 2) to the high value; with NumIter 3 that is 0.2
				// per round, on top of the 0.2 PreProcessor set.
				float stringRS1 = ProgressSlider.HighValue; // the progress so far
				float nextRS = 1.0f / (itera + 2.0f);
				ProgressSlider.SetValues(0f, nextRS + stringRS1);
				yield return new WaitForSeconds (1.0f);
			}
		}
	}

	/// <summary>
	/// Even-odd test: counts polygon edges crossed by the segment from point to a spot 10 to the
	/// right of the rightmost vertex, touching ends included; an odd count means inside. Example:
	/// square (0,0), (1,0), (1,1), (0,1) and point (0.5, 0.5): the rightmost vertex found first is
	/// (1,0), the segment runs to (11,0) and crosses only the edge at x = 1, so count 1 means
	/// inside. An empty poly throws at poly[0].
	/// </summary>
	public bool IsPointInside(List<Vector2> poly, Vector2 point)
	{
		//counting extreme point by x
		Vector2 extreme = poly[0];
		// Only a strictly greater x replaces extreme, so among equal x the earliest vertex is
		// kept.
		for (int i = 1; i < poly.Count; i++)
		{
			if(poly[i].x > extreme.x)
				extreme = poly[i];
		}
		Vector2 outestExtreme = extreme + new Vector2(10,0);

		//count of intersect with edge 
		Vector2 p1 = point;
		Vector2 p2 = outestExtreme;
		int countPointIntersect = 0;
		for (int i = 0; i < poly.Count; i++)
		{
			Vector2 vec1 = poly[i];
			int next = WrapIndex((i + 1), poly.Count);
			Vector2 vec2 = poly[next];

            if (SegmentsIntersect(p1, p2, vec1, vec2, true))
			{
				countPointIntersect = countPointIntersect + 1;
			}
		}

		//if c %2 == 0 -- out, else in
		bool isIn = true;
		if (countPointIntersect == 0 || countPointIntersect % 2 == 0)
			isIn = false;
		
		return isIn;
	}

	/// <summary>
	/// True for a point on an edge or a vertex of poly, to within 0.1 mm of float noise. The
	/// even-odd ray of IsPointInside may count such a point outside every triangle that shares it,
	/// so the snaps test this as well.
	/// </summary>
	public static bool IsPointOnEdge(List<Vector2> poly, Vector2 point)
	{
		for (int i = 0; i < poly.Count; i++)
		{
			Vector2 vec1 = poly[i];
			// WrapIndex closes the polygon by pairing the last vertex with the first.
			Vector2 edge = poly[WrapIndex(i + 1, poly.Count)] - vec1;
			// The nearest point of the edge, its ends included.
			float t = Mathf.Clamp01(Vector2.Dot(point - vec1, edge) / edge.sqrMagnitude);
			// Example: edge (0,0)–(2,0) and point (1, 0.00005): t is 0.5, the nearest point (1,0)
			// is 0.00005 away, under 0.0001, so the result is true.
			if (Vector2.Distance(point, vec1 + t * edge) < 0.0001f)
				return true;
		}
		return false;
	}
}
