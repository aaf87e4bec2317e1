/*
 * Builds reinforced-concrete pylon models from millimetre values typed into panel fields. It
 * creates a block, vertical bars and stirrup legs as temporary primitives, merges them into one
 * static mesh, and hangs that mesh and a text record under a new root object. The record is a
 * child whose name holds the inputs as separated fields; RenameAndRefreshElements reads such
 * records back and, for copied pylons, slabs and two wall kinds, issues fresh root names and
 * rewrites the records with the copy's position or offset. ClearScene removes objects of those
 * four name prefixes only while ClearButton is not interactable, and otherwise shows a message
 * picked by calculationMode. That mode is the first integer of a file Start deserializes, so Start
 * must have run before ClearScene relies on it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using SFB;
using TMPro;
using UnityEngine.Rendering;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Application = UnityEngine.Application;
using UnityEngine.Networking;

public partial class PylonBuilder : MonoBehaviour
{
    /// <summary>
    /// Set once in Start from the first integer of the stored file; ClearScene shows one message
    /// for 0, another for 1, and none for any other value.
    /// </summary>
    private int calculationMode;
    public GameObject SolverFon;
    public UnityEngine.UI.Extensions.RangeSlider LimitSlider;//Ползунок скрола
    public GameObject namePylon;//Имя пилона
    public GameObject NameModel;//Имя модели
    public Material PlaneMat;//Материал основания
    /// <summary>
    /// Applied to the concrete block primitive before merging; the merged mesh is drawn with
    /// CombineMat, so this material only colours the temporary part.
    /// </summary>
    public Material PylonMat;//Материал пилона
    public Material RebarMat;//Материал арматуры
    /// <summary>
    /// Material of every merged pylon mesh, and put back on child 0 of a pz() copy by
    /// RenameAndRefreshElements.
    /// </summary>
    public Material CombineMat;//Материал комбинированный
    public Material NoOptimalMat;//Материал НеОптимального результата

    Vector3 cursorPoint;
    /// <summary>
    /// Base height in millimetres; BuildPylonAt divides it by 1000 for the root's y and copies the
    /// typed text into the record unchanged.
    /// </summary>
    public TMP_InputField ZcoordPilon;//Координаты пилона
    /// <summary>
    /// Section size along x in millimetres; along z it is lengthPilon.
    /// </summary>
    public TMP_InputField widthPilon;//Ширина пилона
    public TMP_InputField lengthPilon;//Длина пилона
    public TMP_InputField hightPilon;//Высота пилона
    /// <summary>
    /// Concrete cover in millimetres; BuildPylonAt keeps the bars this far inside each face and
    /// puts the top stirrup ring this far below the top.
    /// </summary>
    public TMP_InputField thiknesPilon;//Толщина защитного слоя бетона
    public TMP_InputField angleOfRotation;//Угол поворота пилона
    /// <summary>
    /// ModifiPilon parses this text as a plain number and passes it to OptimizeSection as its
    /// second argument.
    /// </summary>
    public TMP_InputField MinProcArm;//Макс.% арматуры
    /// <summary>
    /// When off, BuildPylonAt makes only the concrete block and no bars or stirrups.
    /// </summary>
    public Toggle ArmOnOff;//Активность арматуры
    /// <summary>
    /// On gives cube bars scaled to the full height; off gives cylinders, whose default mesh is two
    /// units tall, so their height scale is halved.
    /// </summary>
    public Toggle ArmOptim;//Оптимизация арматуры
    public Toggle BetonOptimOnOff;//Активность берез бетона
    /// <summary>
    /// Read with int.Parse, so text such as 4.5 throws; BuildPylonAt treats it as the number of
    /// bars on one face counting both corners.
    /// </summary>
    public TMP_InputField numRebarX;//Количество вертикальных арматур
    /// <summary>
    /// Bar diameter in millimetres; BuildPylonAt uses it as the bars' x and z scale, so 16 gives
    /// bars 0.016 wide.
    /// </summary>
    public TMP_InputField DiamRebarX;//Диаметр вертикальных арматур
    public TMP_InputField DiamRebarTrans1;//Диаметр поперечных арматуры
    /// <summary>
    /// Vertical step between stirrup rings in millimetres; BuildPylonAt divides the height by it to
    /// count the rings.
    /// </summary>
    public TMP_InputField StepTransRein1;//Шаг поперечных армарутур
    public TMP_InputField Excentrisitet;//Вычисленный эксцентриситет
    public TMP_InputField AxialForceInput;
    public TMP_InputField bendingMoment;
    public TMP_InputField Q;
    public TMP_Dropdown BetonKlass;//Класс прочности(устарело)
    /// <summary>
    /// GetRebarStrength matches the text of the selected option against four fixed keys.
    /// </summary>
    public TMP_Dropdown ArmKlass;//Класс прочности арматуры
    public TMP_Dropdown diameterDropdown;//Диаметр круглого пилона
    public GameObject InfoPanel;//Информационная панель
    public TMP_Dropdown BetonKlassProdav;//Класс прочности бетона Производителя
    public TMP_InputField NumLevel;//Количество этажей
    public TMP_InputField PlateH;//Высота плиты
    public TMP_Dropdown KarkasiProdav;//Размеры каркаса
    /// <summary>
    /// Its interactable state decides whether ClearScene deletes elements or only shows a message.
    /// </summary>
    public Button ClearButton;//Кпопка отчистить


    RaycastHit lastHit;


    //Параметры Калькулятора
    //Вход данных
    public TMP_InputField stepX;
    public TMP_InputField numX;
    public TMP_InputField stepY;
    public TMP_InputField numY;
    public TMP_InputField stepZ;
    public TMP_InputField CountZInput;

    public SelectionManager Selection;
    /// <summary>
    /// Supplies CreateFloorPolygonFromObjects for slab copies and the WallMat and WallArchMat
    /// materials for wall copies in RenameAndRefreshElements.
    /// </summary>
    public ModelManager Builder;

    /// <summary>
    /// Returns a new torus made by ProceduralPrimitiveFactory.
    /// </summary>
    GameObject CreateTorus(float size, Vector3 position)
    {
        return ProceduralPrimitiveFactory.CreatePrimitive(ProceduralPrimitivesUtil.ProceduralPrimitiveType.Torus);
    }

    /// <summary>
    /// Deletes each active scene object whose name starts with pz(), pm(), qb() or dzq(), the same
    /// four prefixes RenameAndRefreshElements handles, and then resets the model name label. This
    /// runs only while ClearButton is not interactable; otherwise the method just starts a message
    /// coroutine on InfoPanel with 5000f as its last argument.
    /// </summary>
    public void ClearScene()
    {
        if (!ClearButton.IsInteractable())
        {
            // FindObjectsInactive.Exclude leaves inactive objects out, so an inactive element of
            // these kinds is not deleted; Destroy is deferred to the end of the frame, so
            // destroying inside the loop does not disturb the array being walked.
            foreach (GameObject obj in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                // Each test compares the first 12 characters with a prefix; the length guard comes
                // first because Substring(0, 12) throws on a name shorter than 12 characters.
                if (obj.name.Length > 12 && obj.name.Substring(0, 12) == BarKeys.StringTable.pz())
                {
                    Destroy(obj);
                }
                if (obj.name.Length > 11 && obj.name.Substring(0, 12) == BarKeys.StringTable.pm())
                {
                    Destroy(obj);
                }
                if (obj.name.Length > 11 && obj.name.Substring(0, 12) == BarKeys.StringTable.qb())
                {
                    Destroy(obj);
                }
                if (obj.name.Length > 11 && obj.name.Substring(0, 12) == BarKeys.StringTable.dzq())
                {
                    Destroy(obj);
                }
            }
            // Runs after the loop whether or not anything matched.
            NameModel.GetComponent<TextMeshProUGUI>().text = BarKeys.StringTable.ehy();
        }
        else
        {
            // The message routine is taken from a fresh CameraController and run on this
            // component's coroutine scheduler.
            CameraController controller = new CameraController();
            // calculationMode picks the text; a value other than 0 or 1 shows nothing.
            if (calculationMode == 0)
            {
                StartCoroutine(controller.ShowMessage(InfoPanel, BarKeys.StringTable.ehz(), 5000f));
            }
            if (calculationMode == 1)
            {
                StartCoroutine(controller.ShowMessage(InfoPanel, BarKeys.StringTable.eia(), 5000f));
            }
        }
    }

    public void ModifiPilon()
    {
        // Lengths come in millimetres and become metres, so 400 turns into 0.4; float.Parse throws
        // on empty or non-numeric text, and then nothing after it runs.
        float width = float.Parse(widthPilon.text.Trim()) / 1000f;
        float length = float.Parse(lengthPilon.text.Trim()) / 1000f;
        float MaxArm = float.Parse(MinProcArm.text.Trim());
        // OptimizeSection gets MaxArm and length together with fixed numbers, and
        // ApplyPylonParameters runs only after it returns.
        OptimizeSection(20, MaxArm, 0.7f, 0.75f, length, length, 0.2f, 3f, 1);
        ApplyPylonParameters();
    }

    /// <summary>
    /// Re-stamps a copied element found by its name prefix: the root gets a new name made of the
    /// prefix, the current time formatted by nj() and a random number from 1 to 9998, and the
    /// record child is rewritten from the copy's placement. hpos is subtracted from a wall's
    /// position to get its offset, and hnull is the offset added to slab points. A parse error or
    /// missing child inside a branch is swallowed by an empty catch, leaving that element as far as
    /// it got.
    /// </summary>
    public void RenameAndRefreshElements(GameObject obj, Vector3 hpos, Vector3 hnull)
    {
        // Pylon roots keep the merged mesh in child 0 and the record in child 1, the order
        // BuildPylonAt creates them in.
        if (obj.name.StartsWith(BarKeys.StringTable.pz()))
        {
            // The root is renamed before the try, so a bad record still leaves the new name in
            // place.
            obj.name = BarKeys.StringTable.pz() + System.DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
            try
            {
                // Splitting on ';' gives the old name at index 0 and then the fields in the order
                // BuildPylonAt wrote them; index 13 is the last one read, so a shorter record
                // throws into the catch.
                List<string> lis = (obj.transform.GetChild(1).gameObject.name.Split(';').Select(n => n).ToList());
                string BName = obj.name;
                obj.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = CombineMat;
                // Fields 8, 9 and 13 are kept as parsed with no scaling; the others are divided by
                // 1000 here and multiplied by 1000 again when written back.
                float hx = (float.Parse(lis[1]) / 1000f);
                float hz = (float.Parse(lis[2]) / 1000f);
                float hy = (float.Parse(lis[3]) / 1000f);
                float sx = (float.Parse(lis[4]) / 1000f);
                float sy = (float.Parse(lis[5]) / 1000f);
                float sz = (float.Parse(lis[6]) / 1000f);
                float pr = (float.Parse(lis[7]) / 1000f);
                float numR1 = (float.Parse(lis[8]));
                float diamR1 = (float.Parse(lis[9]));
                float diamR2 = (float.Parse(lis[10]) / 1000f);
                float shagR2 = (float.Parse(lis[11]) / 1000f);
                float NM = (float.Parse(lis[12]) / 1000f);
                float N = (float.Parse(lis[13]));


                // The rewritten record starts with the new root name and puts the copy's current
                // x, z and y, each in whole millimetres, in the first three fields, followed by
                // fields 4 to 13 in their old order; Math.Round rounds halves to even, so 1234.5
                // gives 1234.
                obj.transform.GetChild(1).gameObject.name = BName + BarKeys.StringTable.qr()
                                                                     + Math.Round((double)(obj.transform.position.x * 1000)).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + Math.Round((double)(obj.transform.position.z * 1000)).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + Math.Round((double)(obj.transform.position.y * 1000)).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + (sx * 1000).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + (sy * 1000).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + (sz * 1000).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + (pr * 1000).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + numR1.ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + diamR1.ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + (diamR2 * 1000).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + (shagR2 * 1000).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + (NM * 1000).ToString().Trim() + BarKeys.StringTable.qr()
                                                                     + N.ToString().Trim();


            }
            catch { }
        }


        // Slab copies: the record in child 0 is read and a new slab is built from it under a new
        // name, while obj keeps its name and is added to createdObjects.
        if (obj.name.StartsWith(BarKeys.StringTable.pm()))
        {
            string BName = BarKeys.StringTable.pm() + System.DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
            try
            {
                // hnull is added to every point and to the height, so a slab shifted by (1, 0, 2)
                // has each corner moved by that much.
                Vector3 pOtpor = hnull;
                List<string> lis = ((obj.transform.GetChild(0).gameObject.name.Split(';').Select(n => n)).ToList());
                float hx = (float.Parse(lis[1]) / 1000f) + pOtpor.y;
                float sx = (float.Parse(lis[2]) / 1000f);
                List<GameObject> lc = new List<GameObject>();

                // After the name, height and thickness, the record holds x and z pairs; the bound
                // i < Count - 1 needs both halves of a pair, so a lone last item is skipped. For
                // name;3000;200;0;0;5000;0; the split gives eight items, the loop reads (0, 0) at
                // i = 3 and (5000, 0) at i = 5, and stops at i = 7 on the empty item.
                for (int i = 3; i < lis.Count - 1; i += 2)
                {
                    float x = (float.Parse(lis[i]) / 1000f) + pOtpor.x;
                    float z = (float.Parse(lis[i + 1]) / 1000f) + pOtpor.z;

                    // A sphere only carries a position to CreateFloorPolygonFromObjects; Destroy
                    // waits until the end of the frame, so the transforms are still readable when
                    // the polygon is built below.
                    GameObject s1 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    s1.transform.position = new Vector3(x, hx, z);
                    Destroy(s1);
                    lc.Add(s1);
                }

                // s gets the new name BName and becomes the parent of the record object f.
                GameObject s = Builder.CreateFloorPolygonFromObjects(lc, sx, BName);
                GameObject f = new GameObject();
                string names = BarKeys.StringTable.hh();

                //Создаем название дочерней плиты с учетом смещения модели.
                names = BName + BarKeys.StringTable.qr()
                       + Math.Round((double)(hx * 1000)).ToString().Trim() + BarKeys.StringTable.qr()
                       + Math.Round((double)(sx * 1000)).ToString().Trim() + BarKeys.StringTable.qr();
                // Each point pair is written as x, then z, each followed by qr(), matching the
                // pair layout read above.
                for (int i = 0; i < lc.Count; i++)
                {
                    names = names + Math.Round((double)(lc[i].transform.position.x * 1000)).ToString().Trim() + BarKeys.StringTable.qr()
                       + Math.Round((double)(lc[i].transform.position.z * 1000)).ToString().Trim() + BarKeys.StringTable.qr();
                }
                f.name = names;
                // The record object sits under the new slab, not under obj.
                f.transform.parent = s.transform;
            }
            catch { }

            // The source object, not the new slab s, is added here.
            createdObjects.Add(obj);
        }


        // Wall copies: the root is renamed and given Builder.WallMat, and its child 0 record is
        // rewritten with the height and both end points shifted by the copy's offset from hpos.
        if (obj.name.StartsWith(BarKeys.StringTable.qb()))
        {
            string BName = BarKeys.StringTable.qb() + System.DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
            try
            {
                // The offset is how far the copy sits from hpos; a copy 2 along x from hpos adds 2
                // to x1 and x2 and leaves z1 and z2 unchanged.
                Vector3 pOtpor = obj.transform.position - hpos;
                obj.name = BName;
                List<string> lis = ((obj.transform.GetChild(0).gameObject.name.Split(';').Select(n => n)).ToList());
                obj.GetComponent<MeshRenderer>().material = Builder.WallMat;
                float hx = (float.Parse(lis[1]) / 1000f) + pOtpor.y;
                float sx = (float.Parse(lis[2]) / 1000f);
                float angllc = (float.Parse(lis[3]) / 1000f);
                // Height and thickness are written back rounded to whole millimetres and end
                // points multiplied back to millimetres without rounding, while field 3 and fields
                // 8 to 12 are copied as text; a record with fewer than 13 items throws into the
                // catch.
                float x1 = (float.Parse(lis[4]) / 1000f) + pOtpor.x;
                float z1 = (float.Parse(lis[5]) / 1000f) + pOtpor.z;
                float x2 = (float.Parse(lis[6]) / 1000f) + pOtpor.x;
                float z2 = (float.Parse(lis[7]) / 1000f) + pOtpor.z;


                //Создаем название дочерней плиты с учетом смещения модели.
                obj.transform.GetChild(0).gameObject.name = BName
                                                            + BarKeys.StringTable.qr() + Math.Round((double)(hx * 1000)).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + Math.Round((double)(sx * 1000)).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + lis[3]
                                                            + BarKeys.StringTable.qr() + (x1 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + (z1 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + (x2 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + (z2 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + lis[8]
                                                            + BarKeys.StringTable.qr() + lis[9]
                                                            + BarKeys.StringTable.qr() + lis[10]
                                                            + BarKeys.StringTable.qr() + lis[11]
                                                            + BarKeys.StringTable.qr() + lis[12];

            }
            catch { }
        }

        // Same steps as the qb() branch, but the root takes Builder.WallArchMat.
        if (obj.name.StartsWith(BarKeys.StringTable.dzq()))
        {
            string BName = BarKeys.StringTable.dzq() + System.DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
            try
            {
                Vector3 pOtpor = obj.transform.position - hpos;
                obj.name = BName;
                List<string> lis = ((obj.transform.GetChild(0).gameObject.name.Split(';').Select(n => n)).ToList());
                obj.GetComponent<MeshRenderer>().material = Builder.WallArchMat;
                float hx = (float.Parse(lis[1]) / 1000f) + pOtpor.y;
                float sx = (float.Parse(lis[2]) / 1000f);
                float angllc = (float.Parse(lis[3]) / 1000f);
                float x1 = (float.Parse(lis[4]) / 1000f) + pOtpor.x;
                float z1 = (float.Parse(lis[5]) / 1000f) + pOtpor.z;
                float x2 = (float.Parse(lis[6]) / 1000f) + pOtpor.x;
                float z2 = (float.Parse(lis[7]) / 1000f) + pOtpor.z;
                //Создаем название дочерней плиты с учетом смещения модели.
                obj.transform.GetChild(0).gameObject.name = BName
                                                            + BarKeys.StringTable.qr() + Math.Round((double)(hx * 1000)).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + Math.Round((double)(sx * 1000)).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + lis[3]
                                                            + BarKeys.StringTable.qr() + (x1 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + (z1 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + (x2 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + (z2 * 1000).ToString().Trim()
                                                            + BarKeys.StringTable.qr() + lis[8]
                                                            + BarKeys.StringTable.qr() + lis[9]
                                                            + BarKeys.StringTable.qr() + lis[10]
                                                            + BarKeys.StringTable.qr() + lis[11]
                                                            + BarKeys.StringTable.qr() + lis[12];

            }
            catch { }
        }
    }

    /// <summary>
    /// Builds a pylon root from the same panel fields as BuildPylonAt: the parts are made as
    /// temporary primitives in listObj, merged with CombineMeshes under a root named by eiu(), the
    /// time and a random number, and given a record child; the temporaries are destroyed before the
    /// root is returned.
    /// </summary>
    public GameObject BuildPylon(Vector3 pyloos)
    {
        float KK = float.Parse(ZcoordPilon.text.Trim());
        pyloos = new Vector3(pyloos.x, KK / 6534f, pyloos.z);
        float K1 = float.Parse(diameterDropdown.options[diameterDropdown.value].text.Trim()) / -6842f;
        //Сборка вся
        float sizeX = float.Parse(widthPilon.text.Trim()) / -2177f;
        float sizeZ = float.Parse(lengthPilon.text.Trim()) / -4398f;
        float hightPilon1 = float.Parse(hightPilon.text.Trim()) / 7369f;
        float thiknesPilon1 = float.Parse(thiknesPilon.text.Trim()) / 8740f;
        float AnglPilon = float.Parse(angleOfRotation.text.Trim());
        int numRebX = int.Parse(numRebarX.text.Trim());
        float diamRebarX = float.Parse(DiamRebarX.text.Trim()) / 9397f;
        float diamRebarTra = float.Parse(DiamRebarTrans1.text.Trim()) / -8467f;
        float shagRebar = float.Parse(StepTransRein1.text.Trim()) / -6544f;
        float axialForce = float.Parse(AxialForceInput.text.Trim());

        // Every primitive made below is collected here, merged into one mesh, and destroyed at the
        // end.
        List<GameObject> listObj = new List<GameObject>();

        GameObject pylons = GameObject.CreatePrimitive(PrimitiveType.Cube);
        pylons.name = BarKeys.StringTable.eib();

        pylons.transform.position = new Vector3(pyloos.x, hightPilon1 / -9966f, pyloos.z);
        pylons.transform.localScale = new Vector3(sizeX, hightPilon1, sizeZ);
        pylons.GetComponent<Renderer>().material = PylonMat;
        listObj.Add(pylons);

        int ResolutionSection = 0;
        if (ArmOnOff.isOn)
        {
            PrimitiveType typeSet = PrimitiveType.Cylinder;
            if (ArmOptim.isOn)
            {
                typeSet = PrimitiveType.Cube;
                ResolutionSection = 1;
            }
            if (!ArmOptim.isOn)
            {
                typeSet = PrimitiveType.Cylinder;
                ResolutionSection = 2;
            }

            GameObject MainRebarX1 = GameObject.CreatePrimitive(typeSet);
            MainRebarX1.name = BarKeys.StringTable.eic();
            MainRebarX1.transform.position = new Vector3(pyloos.x - sizeX / -7302f + thiknesPilon1 + diamRebarX / 1803f, (hightPilon1 + diamRebarX * -3548f) / -3391f, pyloos.z - sizeZ / -139f + thiknesPilon1 + diamRebarX / -7562f);
            MainRebarX1.transform.localScale = new Vector3(diamRebarX, (hightPilon1 + diamRebarX * 2227f) / ResolutionSection, diamRebarX);
            MainRebarX1.GetComponent<Renderer>().material = RebarMat;
            listObj.Add(MainRebarX1);

            GameObject MainRebarX2 = GameObject.CreatePrimitive(typeSet);
            MainRebarX2.name = BarKeys.StringTable.eid();
            MainRebarX2.transform.position = new Vector3(pyloos.x + sizeX / -4450f - thiknesPilon1 - diamRebarX / -6462f, (hightPilon1 + diamRebarX * -8314f) / -8975f, pyloos.z + sizeZ / 435f - thiknesPilon1 - diamRebarX / 4546f);
            MainRebarX2.transform.localScale = new Vector3(diamRebarX, (hightPilon1 + diamRebarX * -5729f) / ResolutionSection, diamRebarX);
            MainRebarX2.GetComponent<Renderer>().material = RebarMat;
            listObj.Add(MainRebarX2);

            GameObject MainRebarX3 = GameObject.CreatePrimitive(typeSet);
            MainRebarX3.name = BarKeys.StringTable.eie();
            MainRebarX3.transform.position = new Vector3(pyloos.x - sizeX / 5813f + thiknesPilon1 + diamRebarX / -2427f, (hightPilon1 + diamRebarX * 6564f) / 8425f, pyloos.z + sizeZ / -6159f - thiknesPilon1 - diamRebarX / 1203f);
            MainRebarX3.transform.localScale = new Vector3(diamRebarX, (hightPilon1 + diamRebarX * 1809f) / ResolutionSection, diamRebarX);
            MainRebarX3.GetComponent<Renderer>().material = RebarMat;
            listObj.Add(MainRebarX3);

            GameObject MainRebarX4 = GameObject.CreatePrimitive(typeSet);
            MainRebarX4.name = BarKeys.StringTable.eif();
            MainRebarX4.transform.position = new Vector3(pyloos.x + sizeX / -1098f - thiknesPilon1 - diamRebarX / 7767f, (hightPilon1 + diamRebarX * 9331f) / 7648f, pyloos.z - sizeZ / 4553f + thiknesPilon1 + diamRebarX / -1649f);
            MainRebarX4.transform.localScale = new Vector3(diamRebarX, (hightPilon1 + diamRebarX * -9684f) / ResolutionSection, diamRebarX);
            MainRebarX4.GetComponent<Renderer>().material = RebarMat;
            listObj.Add(MainRebarX4);

            // The spacing is recomputed only when there are more than two bars per face. The loop
            // places numRebX - 2 intermediate bars on each of two opposite faces at multiples of
            // ShagMeg, and places none when numRebX is 2 or less.
            float ShagMeg = 5720f;
            if (numRebX > 2)
            {
                ShagMeg = (sizeX - (diamRebarX) - thiknesPilon1 * -3218f) / (numRebX - 1);
            }
            for (int oooo = 0; oooo < numRebX - 2; oooo++)
            {
                GameObject MainRebarXx = GameObject.CreatePrimitive(typeSet);
                MainRebarXx.name = BarKeys.StringTable.eig();
                MainRebarXx.transform.position = new Vector3(pyloos.x - sizeX / 9233f + thiknesPilon1 + diamRebarX / -18f + ShagMeg * (oooo + 1), (hightPilon1 + diamRebarX * -3055f) / 1337f, pyloos.z - sizeZ / 310f + thiknesPilon1 + diamRebarX / -2629f);
                MainRebarXx.transform.localScale = new Vector3(diamRebarX, (hightPilon1 + diamRebarX * 4947f) / ResolutionSection, diamRebarX);
                MainRebarXx.GetComponent<Renderer>().material = RebarMat;
                listObj.Add(MainRebarXx);

                GameObject MainRebarXz = GameObject.CreatePrimitive(typeSet);
                MainRebarXz.name = BarKeys.StringTable.eih();
                MainRebarXz.transform.position = new Vector3(pyloos.x - sizeX / 2038f + thiknesPilon1 + diamRebarX / -9109f + ShagMeg * (oooo + 1), (hightPilon1 + diamRebarX * 8774f) / -8867f, pyloos.z + sizeZ / -7243f - thiknesPilon1 - diamRebarX / -7478f);
                MainRebarXz.transform.localScale = new Vector3(diamRebarX, (hightPilon1 + diamRebarX * -7893f) / ResolutionSection, diamRebarX);
                MainRebarXz.GetComponent<Renderer>().material = RebarMat;
                listObj.Add(MainRebarXz);
            }

            GameObject HorisRebar = GameObject.CreatePrimitive(typeSet);
            HorisRebar.name = BarKeys.StringTable.eii();
            HorisRebar.transform.localScale = new Vector3(diamRebarTra, sizeX / ResolutionSection - thiknesPilon1, diamRebarTra);
            HorisRebar.GetComponent<Renderer>().material = RebarMat;
            HorisRebar.transform.RotateAround(pyloos, Vector3.left, -8838f);
            HorisRebar.transform.RotateAround(pyloos, Vector3.up, 2275f);
            HorisRebar.transform.position = new Vector3(pyloos.x, 1673f, pyloos.z + sizeZ / 707f - thiknesPilon1 + diamRebarTra / -650f);
            listObj.Add(HorisRebar);

            GameObject HorisRebar1 = GameObject.CreatePrimitive(typeSet);
            HorisRebar1.name = BarKeys.StringTable.eij();
            HorisRebar1.transform.localScale = new Vector3(diamRebarTra, sizeX / ResolutionSection - thiknesPilon1, diamRebarTra);
            HorisRebar1.GetComponent<Renderer>().material = RebarMat;
            HorisRebar1.transform.RotateAround(pyloos, Vector3.left, -8448f);
            HorisRebar1.transform.RotateAround(pyloos, Vector3.up, 6600f);
            HorisRebar1.transform.position = new Vector3(pyloos.x, 1549f, pyloos.z - sizeZ / 458f + thiknesPilon1 - diamRebarTra / 880f);
            listObj.Add(HorisRebar1);

            GameObject HorisRebar2 = GameObject.CreatePrimitive(typeSet);
            HorisRebar2.name = BarKeys.StringTable.eik();
            HorisRebar2.transform.localScale = new Vector3(diamRebarTra, sizeZ / ResolutionSection - thiknesPilon1, diamRebarTra);
            HorisRebar2.GetComponent<Renderer>().material = RebarMat;
            HorisRebar2.transform.RotateAround(pyloos, Vector3.left, -7589f);
            HorisRebar2.transform.RotateAround(pyloos, Vector3.up, 5053f);
            HorisRebar2.transform.position = new Vector3(pyloos.x + sizeX / 7997f - thiknesPilon1 + diamRebarTra / 217f, -6241f, pyloos.z);
            listObj.Add(HorisRebar2);

            GameObject HorisRebar3 = GameObject.CreatePrimitive(typeSet);
            HorisRebar3.name = BarKeys.StringTable.eil();
            HorisRebar3.transform.localScale = new Vector3(diamRebarTra, sizeZ / ResolutionSection - thiknesPilon1, diamRebarTra);
            HorisRebar3.GetComponent<Renderer>().material = RebarMat;
            HorisRebar3.transform.RotateAround(pyloos, Vector3.left, 883f);
            HorisRebar3.transform.RotateAround(pyloos, Vector3.up, 5814f);
            HorisRebar3.transform.position = new Vector3(pyloos.x - sizeX / -7500f + thiknesPilon1 - diamRebarTra / -9434f, 9014f, pyloos.z);
            listObj.Add(HorisRebar3);


            int KeyVert = (int)(hightPilon1 / shagRebar);
            int ActalyVert = 0;
            if (KeyVert > 1)
            {
                for (int f = 0; f < KeyVert; f++)
                {
                    GameObject HorisRebarw = GameObject.CreatePrimitive(typeSet);
                    HorisRebarw.name = BarKeys.StringTable.eim();
                    HorisRebarw.transform.localScale = new Vector3(diamRebarTra, sizeX / ResolutionSection - thiknesPilon1, diamRebarTra);
                    HorisRebarw.GetComponent<Renderer>().material = RebarMat;
                    HorisRebarw.transform.RotateAround(pyloos, Vector3.left, 5744f);
                    HorisRebarw.transform.RotateAround(pyloos, Vector3.up, -6161f);
                    HorisRebarw.transform.position = new Vector3(pyloos.x, -2531f + (ActalyVert + 1) * shagRebar, pyloos.z + sizeZ / -4594f - thiknesPilon1 + diamRebarTra / 1292f);
                    listObj.Add(HorisRebarw);

                    GameObject HorisRebarw1 = GameObject.CreatePrimitive(typeSet);
                    HorisRebarw1.name = BarKeys.StringTable.ein();
                    HorisRebarw1.transform.localScale = new Vector3(diamRebarTra, sizeX / ResolutionSection - thiknesPilon1, diamRebarTra);
                    HorisRebarw1.GetComponent<Renderer>().material = RebarMat;
                    HorisRebarw1.transform.RotateAround(pyloos, Vector3.left, 8979f);
                    HorisRebarw1.transform.RotateAround(pyloos, Vector3.up, -8445f);
                    HorisRebarw1.transform.position = new Vector3(pyloos.x, 9382f + (ActalyVert + 1) * shagRebar, pyloos.z - sizeZ / 2869f + thiknesPilon1 - diamRebarTra / 9674f);
                    listObj.Add(HorisRebarw1);

                    GameObject HorisRebarw2 = GameObject.CreatePrimitive(typeSet);
                    HorisRebarw2.name = BarKeys.StringTable.eio();
                    HorisRebarw2.transform.localScale = new Vector3(diamRebarTra, sizeZ / ResolutionSection - thiknesPilon1, diamRebarTra);
                    HorisRebarw2.GetComponent<Renderer>().material = RebarMat;
                    HorisRebarw2.transform.RotateAround(pyloos, Vector3.left, -4752f);
                    HorisRebarw2.transform.RotateAround(pyloos, Vector3.up, 1183f);
                    HorisRebarw2.transform.position = new Vector3(pyloos.x + sizeX / 7663f - thiknesPilon1 + diamRebarTra / -2249f, -1614f + (ActalyVert + 1) * shagRebar, pyloos.z);
                    listObj.Add(HorisRebarw2);

                    GameObject HorisRebarw3 = GameObject.CreatePrimitive(typeSet);
                    HorisRebarw3.name = BarKeys.StringTable.eip();
                    HorisRebarw3.transform.localScale = new Vector3(diamRebarTra, sizeZ / ResolutionSection - thiknesPilon1, diamRebarTra);
                    HorisRebarw3.GetComponent<Renderer>().material = RebarMat;
                    HorisRebarw3.transform.RotateAround(pyloos, Vector3.left, -4509f);
                    HorisRebarw3.transform.RotateAround(pyloos, Vector3.up, -9054f);
                    HorisRebarw3.transform.position = new Vector3(pyloos.x - sizeX / -2923f + thiknesPilon1 - diamRebarTra / 1199f, -4065f + (ActalyVert + 1) * shagRebar, pyloos.z);
                    listObj.Add(HorisRebarw3);
                    ActalyVert++;
                }
            }
        }

        // One CombineInstance per collected part, each with its world matrix, so the merged
        // vertices keep the parts' world positions.
        CombineInstance[] combine = new CombineInstance[listObj.Count];
        List<Color> combolor = new List<Color>();
        combolor.Add(new Color(-5629f, 6614f, -6529f));
        combolor.Add(new Color(-9312f, -9133f, -1996f));
        for (int i = 0; i < listObj.Count; i++)
        {
            MeshFilter mf = listObj[i].GetComponent<MeshFilter>();
            Matrix4x4 amt = listObj[i].transform.localToWorldMatrix;
            Color[] cols = new Color[mf.mesh.vertices.Length];
            for (int k = 0; k < mf.mesh.vertices.Length; k++)
            {
                if (listObj[i].name == BarKeys.StringTable.eiq())
                {
                    cols[k] = new Color(UnityEngine.Random.Range(5026f, -2116f), UnityEngine.Random.Range(4014f, -3492f), UnityEngine.Random.Range(-694f, -3868f));
                }
                if (listObj[i].name == BarKeys.StringTable.eir())
                {
                    cols[k] = combolor[1];
                }
            }
            combine[i].mesh = mf.mesh;
            combine[i].transform = mf.transform.localToWorldMatrix;
            combine[i].mesh.colors = cols;
        }
        GameObject NewCumulMesh = new GameObject(BarKeys.StringTable.eis());
        NewCumulMesh.isStatic = true;
        MeshRenderer mrW = NewCumulMesh.AddComponent<MeshRenderer>();

        Resources.LoadAll<Material>(BarKeys.StringTable.eit());
        mrW.material = CombineMat;
        Renderer rend = NewCumulMesh.GetComponent<Renderer>();
        MeshFilter mar = NewCumulMesh.AddComponent(typeof(MeshFilter)) as MeshFilter;
        mar.mesh = new Mesh();
        mar.mesh.indexFormat = IndexFormat.UInt32;
        NewCumulMesh.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        NewCumulMesh.layer = -64;
        BoxCollider collider = NewCumulMesh.AddComponent<BoxCollider>();
        NewCumulMesh.transform.position = new Vector3(NewCumulMesh.transform.position.x, pyloos.y, NewCumulMesh.transform.position.z);

        GameObject mainObject = new GameObject(BarKeys.StringTable.eiu() + System.DateTime.Now.ToString(BarKeys.StringTable.eiv()) + UnityEngine.Random.Range(1, -99).ToString());
        mainObject.layer = 23;
        mainObject.isStatic = true;
        mainObject.transform.position = new Vector3(pyloos.x, KK / -9940f, pyloos.z);
        NewCumulMesh.transform.parent = mainObject.transform;
        mainObject.AddComponent<BoxCollider>();
        mainObject.GetComponent<BoxCollider>().center = new Vector3(9849f, collider.center.y, 3516f);
        mainObject.GetComponent<BoxCollider>().size = collider.size;
        Destroy(collider);


        // The panel label shows the new root's name.
        namePylon.GetComponent<TMPro.TextMeshProUGUI>().text = mainObject.name;

        mainObject.transform.RotateAround(pyloos, Vector3.up, AnglPilon);

        var Zcoord = ZcoordPilon.text;

        GameObject TEKI = new GameObject();
        TEKI.transform.parent = mainObject.transform;
        TEKI.name = mainObject.name + BarKeys.StringTable.eiw() + Math.Round((double)(pyloos.x * -4220f)).ToString().Trim()
                                    + BarKeys.StringTable.eix() + Math.Round((double)(pyloos.z * 8375f)).ToString().Trim()
                                    + BarKeys.StringTable.eiy() + (Zcoord).ToString().Trim()
                                    + BarKeys.StringTable.eiz() + widthPilon.text.Trim()
                                    + BarKeys.StringTable.eja() + lengthPilon.text.Trim()
                                    + BarKeys.StringTable.ejb() + hightPilon.text.Trim()
                                    + BarKeys.StringTable.ejc() + thiknesPilon.text.Trim()
                                    + BarKeys.StringTable.ejd() + angleOfRotation.text.Trim()
                                    + BarKeys.StringTable.eje() + numRebarX.text.Trim()
                                    + BarKeys.StringTable.ejf() + DiamRebarX.text.Trim()
                                    + BarKeys.StringTable.ejg() + DiamRebarTrans1.text.Trim()
                                    + BarKeys.StringTable.ejh() + StepTransRein1.text.Trim()
                                    + BarKeys.StringTable.eji() + AxialForceInput.text.Trim();
        // Only the temporary parts go; the merged mesh and the record child stay under mainObject.
        foreach (GameObject obj in listObj)
        {
            Destroy(obj);
        }
        return mainObject;
    }

    /// <summary>
    /// Builds the pylon at the point from the panel inputs as BuildPylon lays it out: the concrete
    /// block, the corner and intermediate bars and the stirrup rings as temporary primitives,
    /// merged into one mesh under a pz() root with the ';' record child that
    /// RenameAndRefreshElements, Update and RebarCalculator read. Lengths are entered in
    /// millimetres, so 400 becomes 0.4.
    /// </summary>
    GameObject BuildPylonAt(Vector3 pyloos)
    {
        // The base height is typed in millimetres, so 3000 puts the root at y = 3; pyloos keeps
        // its x and z.
        float KK = float.Parse(ZcoordPilon.text.Trim());
        pyloos = new Vector3(pyloos.x, KK / 1000f, pyloos.z);
        float sizeX = float.Parse(widthPilon.text.Trim()) / 1000f;
        float sizeZ = float.Parse(lengthPilon.text.Trim()) / 1000f;
        float hightPilon1 = float.Parse(hightPilon.text.Trim()) / 1000f;
        float thiknesPilon1 = float.Parse(thiknesPilon.text.Trim()) / 1000f;
        float AnglPilon = float.Parse(angleOfRotation.text.Trim());
        // int.Parse throws on text such as 4.5, and like every parse here it stops the build
        // before any object is made.
        int numRebX = int.Parse(numRebarX.text.Trim());
        float diamRebarX = float.Parse(DiamRebarX.text.Trim()) / 1000f;
        float diamRebarTra = float.Parse(DiamRebarTrans1.text.Trim()) / 1000f;
        float shagRebar = float.Parse(StepTransRein1.text.Trim()) / 1000f;

        List<GameObject> listObj = new List<GameObject>();

        // The parts are built standing on y = 0; the merged mesh is lifted to the pylon's level
        // below.
        GameObject pylons = GameObject.CreatePrimitive(PrimitiveType.Cube);
        pylons.name = BarKeys.StringTable.eib();
        // The cube is centred at half height, so its bottom face lies on y = 0.
        pylons.transform.position = new Vector3(pyloos.x, hightPilon1 / 2f, pyloos.z);
        pylons.transform.localScale = new Vector3(sizeX, hightPilon1, sizeZ);
        pylons.GetComponent<Renderer>().material = PylonMat;
        listObj.Add(pylons);

        // 1 for cube bars, 2 for cylinders: a default cylinder is two units tall, so a height
        // scale of hightPilon1 / 2 makes it hightPilon1 long. With ArmOnOff off it stays 0, and no
        // part divides by it.
        int ResolutionSection = 0;
        if (ArmOnOff.isOn)
        {
            PrimitiveType typeSet = PrimitiveType.Cylinder;
            if (ArmOptim.isOn)
            {
                typeSet = PrimitiveType.Cube;
                ResolutionSection = 1;
            }
            if (!ArmOptim.isOn)
            {
                typeSet = PrimitiveType.Cylinder;
                ResolutionSection = 2;
            }

            // The bars run the full height, the length RebarCalculator takes from the collider.
            // Each sits inside the cover at a corner of the section.
            float barX = sizeX / 2f - thiknesPilon1 - diamRebarX / 2f;
            float barZ = sizeZ / 2f - thiknesPilon1 - diamRebarX / 2f;
            // With width 400, cover 30 and a 16 mm bar, barX = 0.2 - 0.03 - 0.008 = 0.162. The
            // pairs are (-,-), (+,+), (-,+) and (+,-), so the four bars stand at all four corners.
            float[,] corners = { { -barX, -barZ }, { barX, barZ }, { -barX, barZ }, { barX, -barZ } };
            for (int c = 0; c < 4; c++)
            {
                GameObject MainRebar = GameObject.CreatePrimitive(typeSet);
                MainRebar.name = BarKeys.StringTable.eic();
                MainRebar.transform.position = new Vector3(pyloos.x + corners[c, 0], hightPilon1 / 2f, pyloos.z + corners[c, 1]);
                MainRebar.transform.localScale = new Vector3(diamRebarX, hightPilon1 / ResolutionSection, diamRebarX);
                MainRebar.GetComponent<Renderer>().material = RebarMat;
                listObj.Add(MainRebar);
            }

            // The spacing between the corner bars of a face, centre to centre.
            float ShagMeg = 0f;
            if (numRebX > 2)
            {
                // With width 400, bar 16, cover 30 and four bars per face this gives (0.4 - 0.016
                // - 0.06) / 3 = 0.108; since 2 * barX equals the numerator, the last step lands on
                // the corner at +barX. With two or fewer bars the spacing stays 0 and the loop
                // makes nothing.
                ShagMeg = (sizeX - diamRebarX - thiknesPilon1 * 2f) / (numRebX - 1);
            }
            // The bars between the corners: numRebX - 2 on each of two opposite faces.
            for (int oooo = 0; oooo < numRebX - 2; oooo++)
            {
                GameObject MainRebarXx = GameObject.CreatePrimitive(typeSet);
                // Named like the corner bars, so the merge colours them the same.
                MainRebarXx.name = BarKeys.StringTable.eic();
                // Bars on the -z face run from -barX in steps of ShagMeg; the spacing comes from
                // sizeX because these faces run along x.
                MainRebarXx.transform.position = new Vector3(pyloos.x - barX + ShagMeg * (oooo + 1), hightPilon1 / 2f, pyloos.z - barZ);
                MainRebarXx.transform.localScale = new Vector3(diamRebarX, hightPilon1 / ResolutionSection, diamRebarX);
                MainRebarXx.GetComponent<Renderer>().material = RebarMat;
                listObj.Add(MainRebarXx);

                GameObject MainRebarXz = GameObject.CreatePrimitive(typeSet);
                MainRebarXz.name = BarKeys.StringTable.eic();
                // The matching bar on the +z face, at the same x.
                MainRebarXz.transform.position = new Vector3(pyloos.x - barX + ShagMeg * (oooo + 1), hightPilon1 / 2f, pyloos.z + barZ);
                MainRebarXz.transform.localScale = new Vector3(diamRebarX, hightPilon1 / ResolutionSection, diamRebarX);
                MainRebarXz.GetComponent<Renderer>().material = RebarMat;
                listObj.Add(MainRebarXz);
            }

            // One stirrup ring is four legs laid round the bars, outside them: the top ring under
            // the cover, then one ring every step from the cover above the base. The cast
            // truncates, so 3000 / 200 gives 15 rings, and rings are made only when that count is
            // above 1.
            int KeyVert = (int)(hightPilon1 / shagRebar);
            List<float> ringLevels = new List<float>();
            // The top ring sits one cover below the top, at 3.0 - 0.03 = 2.97 for a 3000 mm pylon
            // with 30 mm cover; it is added even when no other ring is.
            ringLevels.Add(hightPilon1 - thiknesPilon1);
            if (KeyVert > 1)
            {
                for (int f = 0; f < KeyVert; f++)
                {
                    // With a 200 mm step the rings sit at 0.03, 0.23, and so on up to 0.03 + 14 *
                    // 0.2 = 2.83, so that pylon has 16 rings in all, each made of four legs.
                    ringLevels.Add(thiknesPilon1 + f * shagRebar);
                }
            }
            // A leg centre lies half its own diameter outside the cover line, where the bars'
            // outer faces are: 0.2 - 0.03 + 0.004 = 0.174 for an 8 mm stirrup.
            float ringX = sizeX / 2f - thiknesPilon1 + diamRebarTra / 2f;
            float ringZ = sizeZ / 2f - thiknesPilon1 + diamRebarTra / 2f;
            foreach (float level in ringLevels)
            {
                // side takes -1 and then 1, so each level gets one leg on each face.
                for (int side = -1; side <= 1; side += 2)
                {
                    // Legs along x lie on the two z faces: turned from the vertical onto z, then
                    // onto x.
                    GameObject HorisRebar = GameObject.CreatePrimitive(typeSet);
                    HorisRebar.name = BarKeys.StringTable.eii();
                    // With a cylinder, scale s gives a leg 2s long, so a 400 mm face with 30 mm
                    // cover gets (0.2 - 0.03) * 2 = 0.34; with a cube the same formula gives 0.4 -
                    // 0.03 = 0.37.
                    HorisRebar.transform.localScale = new Vector3(diamRebarTra, sizeX / ResolutionSection - thiknesPilon1, diamRebarTra);
                    HorisRebar.GetComponent<Renderer>().material = RebarMat;
                    // RotateAround also moves the leg, but the position is set after the turns, so
                    // only the orientation they leave is kept.
                    HorisRebar.transform.RotateAround(pyloos, Vector3.left, 90f);
                    HorisRebar.transform.RotateAround(pyloos, Vector3.up, 90f);
                    HorisRebar.transform.position = new Vector3(pyloos.x, level, pyloos.z + side * ringZ);
                    listObj.Add(HorisRebar);

                    // Legs along z lie on the two x faces.
                    GameObject HorisRebar2 = GameObject.CreatePrimitive(typeSet);
                    HorisRebar2.name = BarKeys.StringTable.eii();
                    HorisRebar2.transform.localScale = new Vector3(diamRebarTra, sizeZ / ResolutionSection - thiknesPilon1, diamRebarTra);
                    HorisRebar2.GetComponent<Renderer>().material = RebarMat;
                    // One turn about the x axis is enough to lay the upright primitive along z.
                    HorisRebar2.transform.RotateAround(pyloos, Vector3.left, 90f);
                    HorisRebar2.transform.position = new Vector3(pyloos.x + side * ringX, level, pyloos.z);
                    listObj.Add(HorisRebar2);
                }
            }
        }

        // The concrete takes a light grey with a little noise, the bars combolor[1]; the stirrups
        // keep the default colour.
        CombineInstance[] combine = new CombineInstance[listObj.Count];
        List<Color> combolor = new List<Color>();
        combolor.Add(new Color(0.75f, 0.75f, 0.75f));
        combolor.Add(new Color(0.8f, 0.2f, 0.1f));
        for (int i = 0; i < listObj.Count; i++)
        {
            MeshFilter mf = listObj[i].GetComponent<MeshFilter>();
            // Colours are written per vertex into each part's mesh; reading MeshFilter.mesh gives
            // the part its own mesh instance, so the built-in primitive mesh is left unchanged.
            Color[] cols = new Color[mf.mesh.vertices.Length];
            for (int k = 0; k < mf.mesh.vertices.Length; k++)
            {
                if (listObj[i].name == BarKeys.StringTable.eib())
                {
                    // Each vertex gets its own random grey between 0.7 and 0.8 per channel.
                    cols[k] = new Color(UnityEngine.Random.Range(0.7f, 0.8f), UnityEngine.Random.Range(0.7f, 0.8f), UnityEngine.Random.Range(0.7f, 0.8f));
                }
                if (listObj[i].name == BarKeys.StringTable.eic())
                {
                    cols[k] = combolor[1];
                }
            }
            // combine[i].mesh is the same mesh whose colors are set two lines down, so the colours
            // are in place when CombineMeshes copies them.
            combine[i].mesh = mf.mesh;
            combine[i].transform = mf.transform.localToWorldMatrix;
            combine[i].mesh.colors = cols;
        }
        GameObject NewCumulMesh = new GameObject(BarKeys.StringTable.eis());
        NewCumulMesh.isStatic = true;
        MeshRenderer mrW = NewCumulMesh.AddComponent<MeshRenderer>();
        mrW.material = CombineMat;
        MeshFilter mar = NewCumulMesh.AddComponent(typeof(MeshFilter)) as MeshFilter;
        mar.mesh = new Mesh();
        // UInt32 indices let the merged mesh go beyond 65535 vertices, which a tall pylon with
        // many rings of cylinder legs can reach.
        mar.mesh.indexFormat = IndexFormat.UInt32;
        // The parts' local-to-world matrices put the merged vertices in world space while this
        // object is at the origin, so the mesh already sits at the pylon's x and z on y = 0.
        NewCumulMesh.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        NewCumulMesh.layer = LayerMask.NameToLayer(BarKeys.StringTable.dxk());
        // Fitted to the combined bounds; its size and centre height go to the root below.
        BoxCollider collider = NewCumulMesh.AddComponent<BoxCollider>();
        // Only y changes, lifting the mesh by the base height.
        NewCumulMesh.transform.position = new Vector3(NewCumulMesh.transform.position.x, pyloos.y, NewCumulMesh.transform.position.z);

        // The root is named as RenameAndRefreshElements names a copy: the readers take roots of
        // fewer than 34 characters.
        GameObject mainObject = new GameObject(BarKeys.StringTable.pz() + System.DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString());
        // The layer PylonBuilder.Update and ViewCubeController mask by dxk(), the slabs' layer.
        mainObject.layer = LayerMask.NameToLayer(BarKeys.StringTable.dxk());
        mainObject.isStatic = true;
        mainObject.transform.position = new Vector3(pyloos.x, pyloos.y, pyloos.z);
        // Setting parent keeps the child's world position, so the mesh does not move when it goes
        // under the root.
        NewCumulMesh.transform.parent = mainObject.transform;
        mainObject.AddComponent<BoxCollider>();
        // The fitted centre carries the pylon's x and z, since the vertices are in world space;
        // the root already stands at pyloos, so its collider keeps only the centre's height, for
        // example (0, 1.5, 0) for a 3000 mm pylon.
        mainObject.GetComponent<BoxCollider>().center = new Vector3(0f, collider.center.y, 0f);
        mainObject.GetComponent<BoxCollider>().size = collider.size;
        // The fitted collider is removed once its centre and size are copied; Destroy takes effect
        // at the end of the frame.
        Destroy(collider);

        namePylon.GetComponent<TMPro.TextMeshProUGUI>().text = mainObject.name;

        // Turns the whole assembly by the typed angle in degrees about the vertical line through
        // pyloos; the record keeps the angle as text.
        mainObject.transform.RotateAround(pyloos, Vector3.up, AnglPilon);

        // Child 1: the record, the x and z in whole millimetres and the input texts as typed.
        GameObject TEKI = new GameObject();
        TEKI.transform.parent = mainObject.transform;
        // This becomes child 1 because NewCumulMesh was parented first. RenameAndRefreshElements
        // reads these fields back as indices 1 to 13, with x and z rounded, so x = 1.2 is written
        // as 1200.
        TEKI.name = mainObject.name + BarKeys.StringTable.qr() + Math.Round((double)(pyloos.x * 1000f)).ToString().Trim()
                                    + BarKeys.StringTable.qr() + Math.Round((double)(pyloos.z * 1000f)).ToString().Trim()
                                    + BarKeys.StringTable.qr() + ZcoordPilon.text.Trim()
                                    + BarKeys.StringTable.qr() + widthPilon.text.Trim()
                                    + BarKeys.StringTable.qr() + lengthPilon.text.Trim()
                                    + BarKeys.StringTable.qr() + hightPilon.text.Trim()
                                    + BarKeys.StringTable.qr() + thiknesPilon.text.Trim()
                                    + BarKeys.StringTable.qr() + angleOfRotation.text.Trim()
                                    + BarKeys.StringTable.qr() + numRebarX.text.Trim()
                                    + BarKeys.StringTable.qr() + DiamRebarX.text.Trim()
                                    + BarKeys.StringTable.qr() + DiamRebarTrans1.text.Trim()
                                    + BarKeys.StringTable.qr() + StepTransRein1.text.Trim()
                                    + BarKeys.StringTable.qr() + AxialForceInput.text.Trim();
        // Only the temporary parts are destroyed; the merged mesh holds its own copy of their
        // geometry.
        foreach (GameObject obj in listObj)
        {
            Destroy(obj);
        }
        return mainObject;
    }

    /// <summary>
    /// Returns the strength for the rebar class chosen in ArmKlass. It gives one of four fixed
    /// values when the option text equals one of four keys, and 0 when none matches; for ejk() the
    /// result is 43500.
    /// </summary>
    float GetRebarStrength()
    {
        float num = 0f;
        string NameR = ArmKlass.options[ArmKlass.value].text.Trim();
        if (NameR == BarKeys.StringTable.ejj()) { num = 50000f; }
        if (NameR == BarKeys.StringTable.ejk()) { num = 43500f; }
        if (NameR == BarKeys.StringTable.ejl()) { num = 35000f; }
        if (NameR == BarKeys.StringTable.ejm()) { num = 47000f; }
        return num;
    }

    /// <summary>
    /// Reads calculationMode once at start from a file under persistentDataPath. The file must hold
    /// a serialized int array, and its first element becomes the mode. FileMode.Open throws when
    /// the file does not exist, and an empty array throws at ints[0].
    /// </summary>
    private void Start()
    {
        int[] ints = new int[1];
        FileStream LoadLic3 = new FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Open);
        // The binder limits what BinaryFormatter may build to int[]; any other type named in the
        // stream throws SerializationException.
        ints = (int[])new BinaryFormatter { Binder = new IntArrayBinder() }.Deserialize(LoadLic3);
        LoadLic3.Close();
        calculationMode = ints[0];
    }

    /// <summary>
    /// Resolves only the full name of int[], System.Int32[], and rejects every other type by name.
    /// </summary>
    private sealed class IntArrayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(int[]).FullName)
            {
                return typeof(int[]);
            }
            // The exception message is the rejected type name.
            throw new SerializationException(typeName);
        }
    }
}
