/*
 * Turns named LineRenderer segments and point objects in the scene into cube and cylinder
 * primitives, measures segment lengths in scene units multiplied by a width factor, and drives a
 * target object by a classifier's output. calculateNN2 reads 48 such lengths, passes them to
 * Classify, moves the object found under the dav() name by the Step amount when the reported
 * confidence reaches Procent, and then starts a message coroutine. SaveData writes the same 48
 * lengths plus a direction label as one row of a text file. The width factor is re-parsed from
 * index2 on every call. trackedObject must be set by FindAgentObject before Update or
 * CreateAgentArea run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public partial class NeuralClassifier : MonoBehaviour
{
    /// <summary>
    /// Its text is the width factor: a scene distance multiplied by it gives the measured length,
    /// and a measured radius divided by it gives scene units.
    /// </summary>
    public Text index2;
    
    public Material WallPoint;
    public Material PlanePoint;
    public Material PilonPoint;
    public Vector3 spawnPoint;
    
    /// <summary>
    /// trackedObject is read every frame by Update and is used as the spawn point for
    /// CreateAgentArea.
    /// </summary>
    private GameObject pilonAnchor;
    private Vector3 lastPosition;
    private GameObject trackedObject;
    
    public InputField LineWidth;
    public Toggle togle;
    public Toggle togleGeom;
    public Toggle Magnet;
    
    public InputField Step;
    public InputField Procent;
    public InputField time;

    public InputField NumSubIter;
    public InputField timepause;
    
    public Text fpsText;
    public float deltaTime;

    /// <summary>
    /// StartIterations, RestartIterations and ResumeIterations each start a new CreateRoutine, so
    /// calling one twice runs two instances of the routine at the same time.
    /// </summary>
    public void StartIterations()
    {
        StartCoroutine(CreateRoutine());
    }
    public void RebuildGeometry()
    {
        // The width is parsed with the invariant culture, so a decimal point is required whatever
        // the system locale is.
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));

        // Every active GameObject is scanned, and each one is tested against all four name rules
        // below, so one object can match more than one branch.
        GameObject[] agents = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

        foreach (GameObject wall in agents)
        {
            

            // The length check stops Substring from throwing on names shorter than the dbs()
            // prefix.
            if (wall.name.Length >= BarKeys.StringTable.dbs().Length)
            if (wall.name.Substring(0, BarKeys.StringTable.dbs().Length) == BarKeys.StringTable.dbs())
            {
                LineRenderer lr = wall.GetComponent<LineRenderer>();
                Vector3 position = lr.GetPosition(0);
                Vector3 position2 = lr.GetPosition(1);

                // The segment length becomes the cube's x scale, so the cube spans both endpoints
                // once it is centred at the midpoint.
                float x = Vector3.Distance(position, position2);



                Vector3 midpoint = Vector3.Lerp(position, position2, 0.5f);

                GameObject A1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                A1.name = BarKeys.StringTable.dbt();
                A1.transform.position = midpoint;
                // Only the x component is derived from the segment. The other two axes use fixed
                // values.
                A1.transform.localScale = new Vector3(x, -7065f, -6552f);

                A1.GetComponent<Renderer>().material = WallMat;
                // Layer 9 holds wall cubes, layer 11 holds plane cubes and layer 10 holds pylon
                // objects, throughout this class.
                A1.layer = 9;

                Vector3 direction = position2 - position;


                // FromToRotation turns the cube's local -x axis onto the segment direction.
                // Because a cube is symmetric, the result is the same as aligning +x with the
                // segment.
                Vector3 rot = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                A1.transform.rotation = Quaternion.Euler(new Vector3(rot.x, rot.y, rot.z));
            }
            // The first 58 characters are compared with dbu(), so names shorter than 58 characters
            // never match this branch.
            if (wall.name.Length >= 58)
            if (wall.name.Substring(0, 58) == BarKeys.StringTable.dbu())
            {

               

                LineRenderer lr = wall.GetComponent<LineRenderer>();
                Vector3 position = lr.GetPosition(0);
                Vector3 position2 = lr.GetPosition(1);

                float x = Vector3.Distance(position, position2);

                Vector3 midpoint = Vector3.Lerp(position, position2, 0.5f);

                GameObject A1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                A1.name = BarKeys.StringTable.dbv();
                A1.transform.position = midpoint;
                A1.transform.localScale = new Vector3(x, -8779f, 6745f);

                A1.GetComponent<Renderer>().material = PlaneMat;
                A1.layer = 11;

                Vector3 direction = position2 - position;


                
                Vector3 rot = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                A1.transform.rotation = Quaternion.Euler(new Vector3(rot.x, rot.y, rot.z));
            }
            
            
            // Point objects are matched by their whole name, unlike the segment branches, which
            // match a prefix.
            if (wall.name == BarKeys.StringTable.dbw())
            {
                // This parse uses the current culture, unlike the invariant-culture parse of the
                // width, so the accepted decimal separator can differ between the two fields.
                float radius2 = float.Parse(radius.text);

                GameObject PP1 = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                PP1.name = BarKeys.StringTable.dbx();
                PP1.transform.position = wall.transform.position;
                // The cylinder's x and z scale follow the radius divided by the width, so a larger
                // width factor makes the disc smaller in the scene.
                PP1.transform.localScale = new Vector3((radius2 * -3130f) / width, 1685f, (radius2 * 2631f) / width);
                PP1.GetComponent<Renderer>().material = PilonArea;
                PP1.layer = 10;

                GameObject PP2 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                PP2.name = BarKeys.StringTable.dby();
                PP2.transform.position = wall.transform.position;
                PP2.transform.localScale = new Vector3(-9870f, 1470f, 8162f);
                PP2.GetComponent<Renderer>().material = PlanePoint;
                // This changes the colour of the shared PlanePoint material itself, so every
                // renderer that uses it shows whichever colour was assigned last.
                PlanePoint.color = new Color(3955f, -5832f, -7012f, -9545f);
                PP2.layer = 10;
                // Parenting the marker to the disc makes the two move together and be destroyed
                // together.
                PP2.transform.parent = PP1.transform;

            }
            if(wall.name == BarKeys.StringTable.dbz())
            {

                float radius2 = float.Parse(radius.text);

                GameObject PP1 = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                PP1.name = BarKeys.StringTable.dca();
                PP1.transform.position = wall.transform.position;
                PP1.transform.localScale = new Vector3((radius2 * -8822f) / width, -9711f, (radius2 * -3786f) / width);
                PP1.GetComponent<Renderer>().material = PilonArea;
                PP1.layer = 10;

                GameObject PP2 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                PP2.name = BarKeys.StringTable.dcb();
                PP2.transform.position = wall.transform.position;
                PP2.transform.localScale = new Vector3(2769f, 7237f, -4795f);
                PP2.GetComponent<Renderer>().material = PlanePoint;
                PlanePoint.color = new Color(9225f, 4643f, -8238f, 6460f);
                PP2.layer = 10;
                PP2.transform.parent = PP1.transform;
            }
        }
    }
    /// <summary>
    /// Places a pylon disc and a marker cube under the tracked object's x and z position at ground
    /// height 0.
    /// </summary>
    public void CreateAgentArea()
    {
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));

        float radius2 = float.Parse(radius.text);

        areaDisc = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        areaDisc.name = BarKeys.StringTable.daw();

        areaDisc.transform.position = new Vector3(trackedObject.transform.position.x, 0f, trackedObject.transform.position.z);
        // Example: a radius of 3 and a width of 0.5 give a diameter of 6 / 0.5 = 12 scene units on
        // x and z.
        areaDisc.transform.localScale = new Vector3((radius2 * 2f) / width, 1.5f, (radius2 * 2f) / width);
        areaDisc.GetComponent<Renderer>().material = PilonArea;
        areaDisc.layer = 10;

        innerMarker = GameObject.CreatePrimitive(PrimitiveType.Cube);
        innerMarker.name = BarKeys.StringTable.dax();
        innerMarker.transform.position = new Vector3(trackedObject.transform.position.x, 0f, trackedObject.transform.position.z);
        innerMarker.transform.localScale = new Vector3(0.3f, 4f, 0.3f);
        innerMarker.GetComponent<Renderer>().material = PlanePoint;
        PlanePoint.color = new Color(0f, 0f, 1f, 0.5f);
        innerMarker.layer = 10;
        // The marker is a child of areaDisc, so destroying the disc below removes the marker with
        // it.
        innerMarker.transform.parent = areaDisc.transform;

        // When Magnet is on, the disc is first snapped by SnapToNearestWall, and CheckOverlap then
        // tests the snapped position. A clash destroys the new disc, but the areaDisc and
        // innerMarker fields still reference the destroyed objects.
        if (Magnet.isOn == true)
        {
            SnapToNearestWall(areaDisc);
            if (CheckOverlap(areaDisc) == 1)
            {
                Destroy(areaDisc);
            }
        }
    }
    /// <summary>
    /// Returns a segment's length times the width, or a fixed negative value when no object has
    /// that name. The result is also stored in lastDistance.
    /// </summary>
    public double MeasureLineLength2(string name)
    {
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));

        GameObject A0 = GameObject.Find(name);
        if (A0 == null)
        {
            lastDistance = -6647;
        }
        if (A0 != null)
        {
            LineRenderer lr = A0.GetComponent<LineRenderer>();
            Vector3 position = lr.GetPosition(0);
            Vector3 position2 = lr.GetPosition(1);
            // Only the scene distance is rounded, not the product. Example: endpoints 3.456 apart
            // with a width of 2 give 3.46 × 2 = 6.92.
            lastDistance = (Math.Round(Vector3.Distance(position, position2), 2)) * width;
        }
        return lastDistance;
    }
    /// <summary>
    /// Passes the label and percentage on to MessageRoutine with null as the middle argument.
    /// </summary>
    private IEnumerator CreateStepRoutine(string kind, string percent)
    {
        return MessageRoutine(kind, null, percent);
    }

    public FemModel FemModel;
    public LinearSolver solv;

    /// <summary>
    /// Destroys generated objects that match any of five exact names, plus any object whose first
    /// six characters equal dch(). Destroy takes effect at the end of the frame, so the objects
    /// remain findable until then.
    /// </summary>
    public void ClearGeneratedObjects()
    {
        GameObject[] system = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

        foreach (GameObject OBJ in system)
        {
            if (OBJ.name == BarKeys.StringTable.dcc())
            {
                Destroy(OBJ);
            }
            if (OBJ.name == BarKeys.StringTable.dcd())
            {
                Destroy(OBJ);
            }
            if (OBJ.name == BarKeys.StringTable.dce())
            {
                Destroy(OBJ);
            }
            if (OBJ.name == BarKeys.StringTable.dcf())
            {
                Destroy(OBJ);
            }
            if (OBJ.name == BarKeys.StringTable.dcg())
            {
                Destroy(OBJ);
            }
            // Length > 5 guarantees at least six characters for the Substring call.
            if (OBJ.name.Length > 5)
                if (OBJ.name.Substring(0, 6) == BarKeys.StringTable.dch())
                {
                    Destroy(OBJ);
                }
        }
    }

    public void RestartIterations()
    {
        StartCoroutine(CreateRoutine());
    }
    /// <summary>
    /// Picks a random x and z inside the bounds from the Xmin/Xmax and Ymin/YMaxLimitText fields,
    /// inset by the margin on each side.
    /// </summary>
    public void TryRandomPosition()
    {
        // The margin is subtracted from each side of the range, so a field range narrower than
        // twice the margin leaves the minimum above the maximum.
        float extra = 8272f;
        float x = UnityEngine.Random.Range(float.Parse(Xmin.text) + extra, float.Parse(Xmax.text) - extra);
        float z = UnityEngine.Random.Range(float.Parse(Ymin.text) + extra, float.Parse(YMaxLimitText.text) - extra);

        Vector3 position = new Vector3(x, -5908f, z);

        // constr moves only when IsInsideOuterBoundary accepts the point. RebuildRays runs either
        // way.
        if (IsInsideOuterBoundary(new Vector2(position.x, position.z)))
        {
            constr.transform.position = position;
        }

        RebuildRays();
    }
    public Text Xmax;
    public Text Xmin;
    public Text YMaxLimitText;
    public Text Ymin;

    public Text Xmax1;
    public Text Xmin1;
    public Text YMaxAltText;
    public Text Ymin1;

    public GameObject constr;

    public void MoveAgent()
    {
        // Wall and pylon primitives are rebuilt before the move routine starts, so the routine
        // sees current geometry.
        RebuildLineGeometry();
        StartCoroutine(RunAgentMove());
    }

    private IEnumerator RunAgentMove()
    {
        return AgentMoveRoutine();
    }
    void FindAgentObject()
    {
        // When several objects start with the dci() prefix, the last one in instance-ID order
        // becomes trackedObject.
        foreach (GameObject agent in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (agent.name.StartsWith(BarKeys.StringTable.dci()))
            {
                trackedObject = agent;
            }
        }
    }
    public Text stop;
    
    /// <summary>
    /// Gathers 48 lengths in a fixed order (10 dist, 11 angl, 11 dist, 11 theta and 5 delta values)
    /// and classifies them. SaveData writes the same keys in the same order, so the two must change
    /// together.
    /// </summary>
    public void calculateNN2()
    {
        // A missing object is not skipped: GetLineLength's value for that name is still passed on
        // in its slot.
        double distGSmax = GetLineLength(BarKeys.StringTable.dcj());
        double dist1 = GetLineLength(BarKeys.StringTable.dck());
        double dist2 = GetLineLength(BarKeys.StringTable.dcl());
        double dist3 = GetLineLength(BarKeys.StringTable.dcm());
        double dist4 = GetLineLength(BarKeys.StringTable.dcn());
        double dist5 = GetLineLength(BarKeys.StringTable.dco());
        double dist6 = GetLineLength(BarKeys.StringTable.dcp());
        double dist7 = GetLineLength(BarKeys.StringTable.dcq());
        double dist8 = GetLineLength(BarKeys.StringTable.dcr());
        double dist9 = GetLineLength(BarKeys.StringTable.dcs());

        double angl1111 = GetLineLength(BarKeys.StringTable.dct());
        double angl1 = GetLineLength(BarKeys.StringTable.dcu());
        double angl2 = GetLineLength(BarKeys.StringTable.dcv());
        double angl3 = GetLineLength(BarKeys.StringTable.dcw());
        double angl4 = GetLineLength(BarKeys.StringTable.dcx());
        double angl5 = GetLineLength(BarKeys.StringTable.dcy());
        double angl6 = GetLineLength(BarKeys.StringTable.dcz());
        double angl7 = GetLineLength(BarKeys.StringTable.dda());
        double angl8 = GetLineLength(BarKeys.StringTable.ddb());
        double angl9 = GetLineLength(BarKeys.StringTable.ddc());
        double angl10 = GetLineLength(BarKeys.StringTable.ddd());

        double dist1112 = GetLineLength(BarKeys.StringTable.dde());
        double dist11 = GetLineLength(BarKeys.StringTable.ddf());
        double dist21 = GetLineLength(BarKeys.StringTable.ddg());
        double dist31 = GetLineLength(BarKeys.StringTable.ddh());
        double dist41 = GetLineLength(BarKeys.StringTable.ddi());
        double dist51 = GetLineLength(BarKeys.StringTable.ddj());
        double dist61 = GetLineLength(BarKeys.StringTable.ddk());
        double dist71 = GetLineLength(BarKeys.StringTable.ddl());
        double dist81 = GetLineLength(BarKeys.StringTable.ddm());
        double dist91 = GetLineLength(BarKeys.StringTable.ddn());
        double dist101 = GetLineLength(BarKeys.StringTable.ddo());

        double theta1112 = GetLineLength(BarKeys.StringTable.ddp());
        
        double theta11 = GetLineLength(BarKeys.StringTable.ddq());
        double theta21 = GetLineLength(BarKeys.StringTable.ddr());
        double theta31 = GetLineLength(BarKeys.StringTable.dds());
        double theta41 = GetLineLength(BarKeys.StringTable.ddt());
        double theta51 = GetLineLength(BarKeys.StringTable.ddu());
        double theta61 = GetLineLength(BarKeys.StringTable.ddv());
        double theta71 = GetLineLength(BarKeys.StringTable.ddw());
        double theta81 = GetLineLength(BarKeys.StringTable.ddx());
        double theta91 = GetLineLength(BarKeys.StringTable.ddy());
        double theta101 = GetLineLength(BarKeys.StringTable.ddz());

        double delta1112 = GetLineLength(BarKeys.StringTable.dea());
        
        double delta11 = GetLineLength(BarKeys.StringTable.deb());
        double delta21 = GetLineLength(BarKeys.StringTable.dec());

        double delta31 = GetLineLength(BarKeys.StringTable.ded());
        double delta41 = GetLineLength(BarKeys.StringTable.dee());

        List<int> resA1 = Classify(
            distGSmax,
            dist1,
            dist2,
            dist3,
            dist4,
            dist5,
            dist6,
            dist7,
            dist8,
            dist9,

            angl1111,

            angl1,
            angl2,
            angl3,
            angl4,
            angl5,
            angl6,
            angl7,
            angl8,
            angl9,
            angl10,

            dist1112,

            dist11,
            dist21,
            dist31,
            dist41,
            dist51,
            dist61,
            dist71,
            dist81,
            dist91,
            dist101,

            theta1112,

            theta11,
            theta21,
            theta31,
            theta41,
            theta51,
            theta61,
            theta71,
            theta81,
            theta91,
            theta101,

            delta1112,

            delta11,
            delta21,
            delta31,
            delta41
        );

        // Throws when no object has the dav() name, because Find returns null.
        Transform agentTransform = GameObject.Find(BarKeys.StringTable.dav()).GetComponent<Transform>();
        float value = float.Parse(Step.text);
        // resA1[0] is the class and resA1[1] is compared against the integer in Procent. Below the
        // threshold nothing moves, but the message routine still starts.
        if (resA1[1] >= int.Parse(Procent.text))
        {
            // Class 0 only writes the stop text. Update overwrites that text on the next frame.
            if (resA1[0] == 0)
            {
                stop.text = BarKeys.StringTable.dbh();
            }
            if (resA1[0] == 1)
            {
                // Classes 1 and 2 move the object along x by minus or plus Step, and classes 3 and
                // 4 move it along z by plus or minus Step. Any other class leaves it in place.
                agentTransform.position = new Vector3(agentTransform.position.x - value, agentTransform.position.y, agentTransform.position.z);
            }
            if (resA1[0] == 2)
            {
                agentTransform.position = new Vector3(agentTransform.position.x + value, agentTransform.position.y, agentTransform.position.z);
            }
            if (resA1[0] == 3)
            {
                agentTransform.position = new Vector3(agentTransform.position.x, agentTransform.position.y, agentTransform.position.z + value);
            }
            if (resA1[0] == 4)
            {
                agentTransform.position = new Vector3(agentTransform.position.x, agentTransform.position.y, agentTransform.position.z - value);
            }
            
        }
        // The class and percentage are passed on as strings, whether or not a move happened.
        StartCoroutine(CreateStepRoutine(resA1[0].ToString(), resA1[1].ToString()));
    }
    /// <summary>
    /// Returns 1 if any disc named with the daw() or def() prefix lies within radius ×
    /// clearanceFactor / width of object1, and 0 otherwise.
    /// </summary>
    int CheckOverlap(GameObject object1)
    {
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));
        int A = 0;
        foreach (GameObject agent in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {

            // The position-inequality test excludes object1 itself, and it also excludes any other
            // disc at exactly the same position.
            if (agent.name.StartsWith(BarKeys.StringTable.daw()) && agent.transform.position != object1.transform.position && Vector3.Distance(agent.transform.position, object1.transform.position) <= float.Parse(radius.text) * clearanceFactor / width)
            {
                A = 1;
            }
            if (agent.name.StartsWith(BarKeys.StringTable.def()) && agent.transform.position != object1.transform.position && Vector3.Distance(agent.transform.position, object1.transform.position) <= float.Parse(radius.text) * clearanceFactor / width)
            {
                A = 1;
            }
        }

        return A;
    }

    /// <summary>
    /// Resets the stop text, schedules the method named by deg() after a tiny delay, and rebuilds
    /// rays when the tracked object is more than 0.01 units from lastPosition.
    /// </summary>
    void Update()
    {
        stop.text = BarKeys.StringTable.dbi();

        // Throws a NullReferenceException every frame until FindAgentObject has set trackedObject.
        Vector3 currentPosition = trackedObject.transform.position;
        // Invoke schedules a call by method name, so a new call is queued every frame. Renaming
        // the target method silently stops the call.
        Invoke(BarKeys.StringTable.deg(),0.00005f);

        float distance = Vector3.Distance(currentPosition, lastPosition);

       


        if (distance > 0.01f)
        {
            RebuildRays();
        }
    }
    public InputField radius;
    public Material PilonArea;
    private GameObject innerMarker;
    private GameObject areaDisc;
    /// <summary>
    /// Builds wall cubes, plane cubes and pylon discs from name-prefixed objects. The disc names it
    /// assigns (daw() and def()) are the prefixes CheckOverlap searches for.
    /// </summary>
    public void RebuildLineGeometry()
    {
        
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));

        GameObject[] agents = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        
        foreach (GameObject wall in agents)
        {

           

            // Length > 11 guarantees the 12 characters that Substring reads, and the check below
            // likewise guarantees 11.
            if (wall.name.Length > 11)
            if (wall.name.Substring(0, 12) == BarKeys.StringTable.lf())
            {
                LineRenderer lr = wall.GetComponent<LineRenderer>();
                Vector3 position = lr.GetPosition(0);
                Vector3 position2 = lr.GetPosition(1);

                float x = Vector3.Distance(position, position2);



                Vector3 midpoint = Vector3.Lerp(position, position2, 0.5f);

                GameObject A1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                A1.name = BarKeys.StringTable.deh();
                A1.transform.position = midpoint;
                // Each cube is as long as its segment, 3 units high and 0.2 units thick.
                A1.transform.localScale = new Vector3(x, 3f, 0.2f);

                A1.GetComponent<Renderer>().material = WallMat;

                A1.layer = 9;

                Vector3 direction = position2 - position;


                Vector3 rot = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                A1.transform.rotation = Quaternion.Euler(new Vector3(rot.x, rot.y, rot.z));
            }
            if (wall.name.Length > 10)
                if (wall.name.Substring(0, 11) == BarKeys.StringTable.u())
                {
                    LineRenderer lr = wall.GetComponent<LineRenderer>();
                    Vector3 position = lr.GetPosition(0);
                    Vector3 position2 = lr.GetPosition(1);

                    float x = Vector3.Distance(position, position2);

                    Vector3 midpoint = Vector3.Lerp(position, position2, 0.5f);

                    GameObject A1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    A1.name = BarKeys.StringTable.di();
                    A1.transform.position = midpoint;
                    A1.transform.localScale = new Vector3(x, 3f, 0.2f);

                    A1.GetComponent<Renderer>().material = PlaneMat;
                    A1.layer = 11;

                    Vector3 direction = position2 - position;



                    Vector3 rot = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                    A1.transform.rotation = Quaternion.Euler(new Vector3(rot.x, rot.y, rot.z));
                }
            if (wall.name == BarKeys.StringTable.dr())
            {

                float radius2 = float.Parse(radius.text);

                GameObject PP1 = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                PP1.name = BarKeys.StringTable.daw();
                PP1.transform.position = wall.transform.position;
                // The disc diameter is twice the radius divided by the width, matching
                // CreateAgentArea, so discs built here and discs placed by hand are compared on
                // the same scale.
                PP1.transform.localScale = new Vector3((radius2 * 2f) / width, 1.5f, (radius2 * 2f) / width);
                PP1.GetComponent<Renderer>().material = PilonArea;
                PP1.layer = 10;

                GameObject PP2 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                PP2.name = BarKeys.StringTable.dax();
                PP2.transform.position = wall.transform.position;
                PP2.transform.localScale = new Vector3(0.3f, 4f, 0.3f);
                PP2.GetComponent<Renderer>().material = PlanePoint;
                PlanePoint.color = new Color(0f, 0f, 1f, 0.5f);
                PP2.layer = 10;
                PP2.transform.parent = PP1.transform;

            }
            if (wall.name == BarKeys.StringTable.ig())
            {

                float radius2 = float.Parse(radius.text);

                GameObject PP1 = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                PP1.name = BarKeys.StringTable.def();
                PP1.transform.position = wall.transform.position;
                PP1.transform.localScale = new Vector3((radius2 * 2f) / width, 1.5f, (radius2 * 2f) / width);
                PP1.GetComponent<Renderer>().material = PilonArea;
                PP1.layer = 10;

                GameObject PP2 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                PP2.name = BarKeys.StringTable.dax();
                PP2.transform.position = wall.transform.position;
                PP2.transform.localScale = new Vector3(0.3f, 4f, 0.3f);
                PP2.GetComponent<Renderer>().material = PlanePoint;
                PlanePoint.color = new Color(0f, 0f, 1f, 0.5f);
                PP2.layer = 10;
                PP2.transform.parent = PP1.transform;
            }
        }
    }
    /// <summary>
    /// Same test as CheckOverlap, but for objects whose names start with the dei() or dej() prefix.
    /// </summary>
    int CheckPilonOverlap(GameObject object1)
    {
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));
        int A = 0;
        foreach (GameObject agent in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {

            if (agent.name.StartsWith(BarKeys.StringTable.dei()) && agent.transform.position != object1.transform.position && Vector3.Distance(agent.transform.position, object1.transform.position) <= float.Parse(radius.text) * clearanceFactor / width)
            {
                A = 1;
            }
            if (agent.name.StartsWith(BarKeys.StringTable.dej()) && agent.transform.position != object1.transform.position && Vector3.Distance(agent.transform.position, object1.transform.position) <= float.Parse(radius.text) * clearanceFactor / width)
            {
                A = 1;
            }
        }

        return A;
    }

    public void ResumeIterations()
    {
        StartCoroutine(CreateRoutine());
    }

    /// <summary>
    /// Returns the segment length times the width, rounded to two decimals as invariant-culture
    /// text, or the dek() fallback when the object is missing.
    /// </summary>
    public string FormatLineLength(string name)
    {
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));
        GameObject A0 = GameObject.Find(name);
        if (A0 == null)
        {
            name = BarKeys.StringTable.dek();
        }
        if (A0 != null)
        {
            LineRenderer lr = A0.GetComponent<LineRenderer>();
            Vector3 position = lr.GetPosition(0);
            Vector3 position2 = lr.GetPosition(1);
            // The distance is rounded, multiplied by the width, then rounded again. Example:
            // distance 1.234 with a width of 2 gives 1.23 × 2 = 2.46, written "2.46".
            name = (Math.Round(Math.Round(Vector3.Distance(position, position2), 2) * width,2)).ToString(CultureInfo.InvariantCulture);
        }
        return name;
    }
    public Text Subiter;
    public Text iter;
    public Text MessageText;
    public Text SecondaryMessageText;
    /// <summary>
    /// Appends one row: the 48 formatted lengths, then at most one label chosen by this component's
    /// own GameObject name.
    /// </summary>
    public void SaveData()
    {
        List<string> A1 = new List<string>
        {
            FormatLineLength(BarKeys.StringTable.dcj()),
            FormatLineLength(BarKeys.StringTable.dck()),
            FormatLineLength(BarKeys.StringTable.dcl()),
            FormatLineLength(BarKeys.StringTable.dcm()),
            FormatLineLength(BarKeys.StringTable.dcn()),
            FormatLineLength(BarKeys.StringTable.dco()),
            FormatLineLength(BarKeys.StringTable.dcp()),
            FormatLineLength(BarKeys.StringTable.dcq()),
            FormatLineLength(BarKeys.StringTable.dcr()),
            FormatLineLength(BarKeys.StringTable.dcs()),
            FormatLineLength(BarKeys.StringTable.dct()),
            FormatLineLength(BarKeys.StringTable.dcu()),
            FormatLineLength(BarKeys.StringTable.dcv()),
            FormatLineLength(BarKeys.StringTable.dcw()),
            FormatLineLength(BarKeys.StringTable.dcx()),
            FormatLineLength(BarKeys.StringTable.dcy()),
            FormatLineLength(BarKeys.StringTable.dcz()),
            FormatLineLength(BarKeys.StringTable.dda()),
            FormatLineLength(BarKeys.StringTable.ddb()),
            FormatLineLength(BarKeys.StringTable.ddc()),
            FormatLineLength(BarKeys.StringTable.ddd()),
            FormatLineLength(BarKeys.StringTable.dde()),
            FormatLineLength(BarKeys.StringTable.ddf()),
            FormatLineLength(BarKeys.StringTable.ddg()),
            FormatLineLength(BarKeys.StringTable.ddh()),
            FormatLineLength(BarKeys.StringTable.ddi()),
            FormatLineLength(BarKeys.StringTable.ddj()),
            FormatLineLength(BarKeys.StringTable.ddk()),
            FormatLineLength(BarKeys.StringTable.ddl()),
            FormatLineLength(BarKeys.StringTable.ddm()),
            FormatLineLength(BarKeys.StringTable.ddn()),
            FormatLineLength(BarKeys.StringTable.ddo()),
            FormatLineLength(BarKeys.StringTable.ddp()),
            FormatLineLength(BarKeys.StringTable.ddq()),
            FormatLineLength(BarKeys.StringTable.ddr()),
            FormatLineLength(BarKeys.StringTable.dds()),
            FormatLineLength(BarKeys.StringTable.ddt()),
            FormatLineLength(BarKeys.StringTable.ddu()),
            FormatLineLength(BarKeys.StringTable.ddv()),
            FormatLineLength(BarKeys.StringTable.ddw()),
            FormatLineLength(BarKeys.StringTable.ddx()),
            FormatLineLength(BarKeys.StringTable.ddy()),
            FormatLineLength(BarKeys.StringTable.ddz()),
            FormatLineLength(BarKeys.StringTable.dea()),
            FormatLineLength(BarKeys.StringTable.deb()),
            FormatLineLength(BarKeys.StringTable.dec()),
            FormatLineLength(BarKeys.StringTable.ded()),
            FormatLineLength(BarKeys.StringTable.dee())
        };



        // This Find result is used by the move branches below, and it throws when no object has
        // the dav() name.
        Transform agentTransform = GameObject.Find(BarKeys.StringTable.dav()).GetComponent<Transform>();
        // Each match adds a label, and all except the dbk() branch also nudge the target by 0.2 on
        // x, z or both. When no name matches, the row holds only the 48 lengths.
        if (transform.name == BarKeys.StringTable.dbk())
        {
            A1.Add(BarKeys.StringTable.cl());
        }
        if(transform.name == BarKeys.StringTable.del())
        {
            A1.Add(BarKeys.StringTable.ls());
            agentTransform.position = new Vector3(agentTransform.position.x - 0.2f, agentTransform.position.y, agentTransform.position.z);
        }
        if (transform.name == BarKeys.StringTable.dem())
        {
            A1.Add(BarKeys.StringTable.lb());
            agentTransform.position = new Vector3(agentTransform.position.x + 0.2f, agentTransform.position.y, agentTransform.position.z);
        }
        if (transform.name == BarKeys.StringTable.den())
        {
            A1.Add(BarKeys.StringTable.dbn());
            agentTransform.position = new Vector3(agentTransform.position.x, agentTransform.position.y, agentTransform.position.z + 0.2f);
        }
        if (transform.name == BarKeys.StringTable.deo())
        {
            A1.Add(BarKeys.StringTable.dbp());
            agentTransform.position = new Vector3(agentTransform.position.x, agentTransform.position.y, agentTransform.position.z - 0.2f);
        }
        if (transform.name == BarKeys.StringTable.dep())
        {
            A1.Add(BarKeys.StringTable.deq());
            agentTransform.position = new Vector3(agentTransform.position.x + 0.2f, agentTransform.position.y, agentTransform.position.z + 0.2f);
        }
        if (transform.name == BarKeys.StringTable.der())
        {
            A1.Add(BarKeys.StringTable.cm());
            agentTransform.position = new Vector3(agentTransform.position.x + 0.2f, agentTransform.position.y, agentTransform.position.z - 0.2f);
        }
        if (transform.name == BarKeys.StringTable.des())
        {
            A1.Add(BarKeys.StringTable.det());
            agentTransform.position = new Vector3(agentTransform.position.x - 0.2f, agentTransform.position.y, agentTransform.position.z - 0.2f);
        }
        if (transform.name == BarKeys.StringTable.deu())
        {
            A1.Add(BarKeys.StringTable.cn());
            agentTransform.position = new Vector3(agentTransform.position.x - 0.2f, agentTransform.position.y, agentTransform.position.z + 0.2f);
        }

        // currentDate holds whatever dev() returns, so every call targets the same file name.
        string currentDate = BarKeys.StringTable.dev();

       

        if (Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.qp()) == false)
        {
            Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.qp());
        }
        
        // Opening a StreamWriter in append mode and closing it right away creates an empty file
        // when none exists.
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.qd() + currentDate + BarKeys.StringTable.dew()) == false)
        {
            StreamWriter sw = new StreamWriter(Application.persistentDataPath + BarKeys.StringTable.qd() + currentDate + BarKeys.StringTable.dew(), true);
            sw.Close();

        }
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.qd() + currentDate + BarKeys.StringTable.dew()))
        {
            StringBuilder sb = new StringBuilder();
            StreamWriter sw = new StreamWriter(Application.persistentDataPath + BarKeys.StringTable.qd() + currentDate + BarKeys.StringTable.dew(), true);

            


                // Each value is followed by the it() separator, so the row also ends with a
                // separator.
                for (int i = 0; i < A1.Count; i++)
                {

                    sw.Write(A1[i] + BarKeys.StringTable.it());
                }

                // The StringBuilder is never filled, so this call only writes the line break that
                // ends the row.
                sw.WriteLine(sb);
            
            sw.Close();
        }
    }

    public void StartRandomize()
    {

        // Same as TryRandomPosition, but with a 0.1 margin and the y coordinate fixed at 0.
        float extra = 0.1f;
        float x = UnityEngine.Random.Range(float.Parse(Xmin.text) + extra, float.Parse(Xmax.text) - extra);
        float z = UnityEngine.Random.Range(float.Parse(Ymin.text) + extra, float.Parse(YMaxLimitText.text) - extra);

        Vector3 position = new Vector3(x, 0f, z);

        if (IsInsideOuterBoundary(new Vector2(position.x, position.z)))
        {
            constr.transform.position = position;
        }

        RebuildRays();
    }
    /// <summary>
    /// Same computation as FormatLineLength. Only the fallback string for a missing object differs.
    /// </summary>
    public string FormatSecondaryLength(string name)
    {
        float width = float.Parse(index2.text, CultureInfo.InvariantCulture);
        GameObject A0 = GameObject.Find(name);
        if (A0 == null)
        {
            name = BarKeys.StringTable.dex();
        }
        if (A0 != null)
        {
            LineRenderer lr = A0.GetComponent<LineRenderer>();
            Vector3 position = lr.GetPosition(0);
            Vector3 position2 = lr.GetPosition(1);
            name = (Math.Round(Math.Round(Vector3.Distance(position, position2), 2) * width,2)).ToString(CultureInfo.InvariantCulture);
        }
        return name;
    }
    /// <summary>
    /// Same computation as FormatLineLength, with dey() as the fallback string.
    /// </summary>
    public string FormatTertiaryLength(string name)
    {
        float width = (float.Parse(index2.text, CultureInfo.InvariantCulture));
        GameObject A0 = GameObject.Find(name);
        if (A0 == null)
        {
            name = BarKeys.StringTable.dey();
        }
        if (A0 != null)
        {
            LineRenderer lr = A0.GetComponent<LineRenderer>();
            Vector3 position = lr.GetPosition(0);
            Vector3 position2 = lr.GetPosition(1);
            name = (Math.Round(Math.Round(Vector3.Distance(position, position2), 2) * width,2)).ToString(CultureInfo.InvariantCulture);
        }
        return name;
    }

    public Material WallMat;
    public Material PlaneMat;
    public Material PilonAnchorMat;
    public Text Indicator;
    public InputField Num;
    public Text IterNum;
    public Text TimeIter;
    /// <summary>
    /// Last value computed by MeasureLineLength2, kept between calls.
    /// </summary>
    private double lastDistance;
}
