/*
 * Runs a Unity tool window's panels and scene clean-up from UI callbacks. Most Open methods do
 * nothing unless LicenseGate.IsLicensed() returns true. Past that check they toggle one tool
 * panel: an active panel is hidden, and an inactive one is shown while the other tool panels are
 * hidden. Many short public methods only forward to one of these or repeat a one-line action. The
 * delete and material methods scan active GameObjects, match names against prefixes from
 * BarKeys.StringTable, and flip the shared clickChangeWallColor flag. Start loads languageIndex
 * from a file; the message methods read it, and the label methods read the box slider.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;
using System.Collections.Generic;

using System;
using Random = UnityEngine.Random;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using BriefFiniteElementNet;
using BriefFiniteElementNet.Elements;
using BriefFiniteElementNet.Loads;
using BriefFiniteElementNet.Materials;
using BriefFiniteElementNet.Sections;
public class PanelController : MonoBehaviour
{
    /// <summary>
    /// Set only in Start, from the first element of the deserialized array. The message methods act
    /// on 0 and 1 and show nothing for any other value. If Start throws before the assignment, the
    /// field keeps its default of 0, so the language 0 messages are shown.
    /// </summary>
    int languageIndex;
    /// <summary>
    /// Public fields are serialized by Unity, so they are assigned on the component rather than in
    /// code. A method that touches a field left unassigned throws NullReferenceException at that
    /// call.
    /// </summary>
    public GameObject InfoPanel;
    public TMP_Dropdown PylonTypeDropdown;
    public TMP_InputField ZcoordPilon;
    public GameObject EditPylonPanel;
    public GameObject ArrayPanel;
    public GameObject PlanePanel;
    public GameObject HolePlanePanel;
    public GameObject AreaArm;
    public GameObject PipePanel;
    public GameObject WallPanel;
    public GameObject OsiPanel;
    public GameObject EditLevelPos;
    public GameObject CADpanel;
    public GameObject SaveOpenPanel;
    public GameObject BuildingSolverPanel;
    /// <summary>
    /// This is a separate reference from InfoPanel above. The message coroutines are given
    /// InfoPanel, while HideInfoPanel and the DismissInfoPanel methods deactivate this one.
    /// </summary>
    public GameObject infoPanel;
    public GameObject SpecificationPanel;
    public GameObject OptionsPanel;
    public GameObject MoveObjectsPanel;
    public GameObject ExitPanel;
    public GameObject CombinePanel;
    public GameObject FEMnetPanel;
    public GameObject SmartPylonPanel;
    public GameObject SmartCityPanel;
    public GameObject SmartSoilNetPanel;
    public GameObject DeletePanel;

    /// <summary>
    /// OnOffSglagivanieARM reads this toggle and switches the Slider component on sliderARM to
    /// match it.
    /// </summary>
    public Toggle TglArmSglagivanie;
    public GameObject sliderARM;
    /// <summary>
    /// ChangedPilonLenth reads this field back, snaps it to a multiple of ten and may replace it
    /// with a limit text.
    /// </summary>
    public TMP_InputField PilonLenth;
    /// <summary>
    /// NumLevelBuildingSolver and NumLevelFEMnet are both sources that get copied into
    /// NumLevelCreatePylon. Whichever copy method runs last decides its text.
    /// </summary>
    public TMP_InputField NumLevelBuildingSolver;
    public TMP_InputField NumLevelCreatePylon;
    public TMP_InputField NumLevelFEMnet;  
    /// <summary>
    /// Only the label methods read this slider, through its MinValue and MaxValue.
    /// </summary>
    public BoxSlider CoordBoxSlider;
    public TextMeshProUGUI XValueLabel;
    public TextMeshProUGUI YValueLabel;
    /// <summary>
    /// Needs a Light component. The shadow toggles call GetComponent&lt;Light&gt;() on every access
    /// and throw if it is missing.
    /// </summary>
    public GameObject lightShadow;
    /// <summary>
    /// These two materials are the only ones ChangeMatPlane and ToggleTransparentMaterials assign;
    /// clickChangeWallColor picks between them.
    /// </summary>
    public Material normalMaterial;
    public Material transparentMaterial;
    /// <summary>
    /// Starts false. It is flipped at the start of every delete and material method, so a delete
    /// call also changes which material the next material toggle applies. The material methods flip
    /// first and then use transparentMaterial while it is true.
    /// </summary>
    bool clickChangeWallColor;

    /// <summary>
    /// Parses the building-solver level count and writes it back into the pylon field in normalized
    /// form. Example: " 007 " trims to "007", parses to 7 and is written as "7". Empty or
    /// non-numeric text throws FormatException and out-of-range text throws OverflowException. In
    /// either case the pylon field is left unchanged. CopyBuildingLevelsToPylon has the same body,
    /// and CopyBuildingLevelsToPylonB forwards here.
    /// </summary>
    public void ChangedNumLevel()
    {

        int LevelCountAlll = int.Parse(NumLevelBuildingSolver.text.Trim());
        NumLevelCreatePylon.text = LevelCountAlll.ToString();
    }


    /// <summary>
    /// Same normalizing copy as ChangedNumLevel, but taken from the FEM net level field.
    /// CopyFemLevelsToPylonA has the same body, and CopyFemLevelsToPylonB and C forward here.
    /// </summary>
    public void ChangedNumLevelFEMnet()
    {

        int LevelCountAlll = int.Parse(NumLevelFEMnet.text.Trim());
        NumLevelCreatePylon.text = LevelCountAlll.ToString();
    }


    /// <summary>
    /// Has the same body as OpenSmartCityPanel. The first branch sets openPanel to 1 and the second
    /// to 2, so it always ends as 1 or 2. It is decided from activeInHierarchy before any SetActive
    /// call, so showing the panel cannot flip the decision midway. A panel whose parent is inactive
    /// reports false, so it takes the show path even if its own active flag is already set.
    /// </summary>
    public void ToggleSmartCityPanelA()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (SmartCityPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!SmartCityPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            SmartCityPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            // Hides the other tool panels. EditLevelPos, OptionsPanel, ExitPanel and the info
            // panels are left as they are.
            SmartCityPanel.SetActive(true);
            SmartPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Same toggle as ToggleSmartCityPanelA; ToggleSmartCityPanelB and ToggleSmartCityPanelD
    /// forward here. Without a license the panel keeps its state, whether open or closed.
    /// </summary>
    public void OpenSmartCityPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (SmartCityPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!SmartCityPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            SmartCityPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            SmartCityPanel.SetActive(true);
            SmartPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    /// <summary>
    /// ChangeGroundPos and ChangeGroundPosAlt read these two input fields and reposition Ground.
    /// </summary>
    public GameObject Ground;
    public TMP_InputField PosGound;
    public TMP_InputField Hfound;
    public void ChangeGroundPos()
    {

        // Both fields are divided by 1000. The ground's y becomes position minus height, and x and
        // z are kept. Example: PosGound 2500 and Hfound 600 give y = 2.5 - 0.6 = 1.9. float.Parse
        // follows the current culture, and empty or non-numeric text throws before the ground moves.
        float posArmGoundEdit = float.Parse(PosGound.text.Trim()) / 1000;
        float hFound = float.Parse(Hfound.text.Trim()) / 1000;
        Vector3 GroundPos = Ground.transform.position;
        Ground.transform.position = new Vector3(GroundPos.x, posArmGoundEdit - hFound, GroundPos.z);
    }

    /// <summary>
    /// Camera.main returns the first enabled camera tagged MainCamera. If there is none it is null
    /// and this line throws. SetBackgroundBlackA and SetBackgroundBlackB do the same.
    /// </summary>
    public void backgroundBlack()
    {
        Camera.main.backgroundColor = Color.black;
    }
    /// <summary>
    /// Same as backgroundWhite and SetBackgroundWhiteA, C and D: all of them set the main camera's
    /// clear colour to white.
    /// </summary>
    public void SetBackgroundWhiteB()
    {
        Camera.main.backgroundColor = Color.white;
    }
    /// <summary>
    /// Swaps Hard and None shadows on the light. A light set to Soft shadows matches neither test,
    /// so shadowis stays 0 and nothing changes. OnOffShadow has the same body.
    /// </summary>
    public void ToggleLightShadowA()
    {
        int shadowis = 0;
        if (lightShadow.GetComponent<Light>().shadows == LightShadows.Hard)
        {
            shadowis = 1;
        }
        if (lightShadow.GetComponent<Light>().shadows == LightShadows.None)
        {
            shadowis = 2;
        }

        if (shadowis == 1)
        {
            lightShadow.GetComponent<Light>().shadows = LightShadows.None;
        }
        if (shadowis == 2)
        {
            lightShadow.GetComponent<Light>().shadows = LightShadows.Hard;
        }
    }

    /// <summary>
    /// Hides EditLevelPos and every tool panel without a license check and without reading their
    /// state. It is the only method besides OpenEditLevelPos that touches EditLevelPos.
    /// CloseAllPanelsA to D forward here.
    /// </summary>
    public void CloseEditLevelPos()
    {
        SmartCityPanel.SetActive(false);
        SpecificationPanel.SetActive(false);
        CombinePanel.SetActive(false);
        MoveObjectsPanel.SetActive(false);
        BuildingSolverPanel.SetActive(false);
        EditLevelPos.SetActive(false);
        CADpanel.SetActive(false);
        OsiPanel.SetActive(false);
        WallPanel.SetActive(false);
        PipePanel.SetActive(false);
        AreaArm.SetActive(false);
        HolePlanePanel.SetActive(false);
        PlanePanel.SetActive(false);
        ArrayPanel.SetActive(false);
        EditPylonPanel.SetActive(false);
        SaveOpenPanel.SetActive(false);
        FEMnetPanel.SetActive(false);
        SmartPylonPanel.SetActive(false);
        SmartSoilNetPanel.SetActive(false);
        DeletePanel.SetActive(false);
    }
    /// <summary>
    /// HideInfoPanel, DismissInfoPanel, DismissInfoPanelAlt, DismissInfoPanelB and
    /// DismissInfoPanelC all deactivate the same infoPanel field.
    /// </summary>
    public void HideInfoPanel()
    {
        infoPanel.SetActive(false);
    }


    /// <summary>
    /// Runs once before the first frame. It reads the saved int array to pick the language, then
    /// raises the process priority.
    /// </summary>
    private void Start()
    {
        // The one-element array is replaced by whatever the deserializer returns, so its length
        // here does not matter.
        int[] scene = new int[1];
        // FileMode.Open throws FileNotFoundException when the file does not exist. In that case
        // languageIndex keeps 0 and the priority change below is skipped.
        FileStream stream = new FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Open);
        // The binder accepts only int[]. Any other type named in the stream throws
        // SerializationException, and a stream holding something else fails the cast.
        scene = (int[])new BinaryFormatter() { Binder = new IntArrayOnlyBinder() }.Deserialize(stream);
        stream.Close();
        // Only the first element is used. An empty array throws IndexOutOfRangeException here.
        languageIndex = scene[0];

        // Raises the whole player process to the High priority class, not only this component.
        System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
        p.PriorityClass = System.Diagnostics.ProcessPriorityClass.High;
    }

    /// <summary>
    /// Builds the file name from the current local time, formatted with the table string. The
    /// directory is created first, and Directory.CreateDirectory does nothing when the directory
    /// already exists. The capture path is joined from a different table string plus the time and
    /// an ending string.
    /// </summary>
    public void CaptureScreenShot()
    {
        string nameScreen = System.DateTime.Now.ToString(BarKeys.StringTable.nj());
        if (!Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.eed()))
        {
            Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.eed());
        }
        Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.eed());
        ScreenCapture.CaptureScreenshot(Application.persistentDataPath + BarKeys.StringTable.brn() + nameScreen + BarKeys.StringTable.eee());
    }
    /// <summary>
    /// Toggles ArrayPanel under the same license-gated, activeInHierarchy-based rules as the other
    /// Open methods.
    /// </summary>
    public void OpenArrayPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (ArrayPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!ArrayPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            ArrayPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(false);
            ArrayPanel.SetActive(true);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            PipePanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            PlanePanel.SetActive(false);
            HolePlanePanel.SetActive(false);
            AreaArm.SetActive(false);
            WallPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// CloseOptionsPanel, HideOptionsPanelA and HideOptionsPanelB all deactivate OptionsPanel. The
    /// ShowOptionsPanel methods and OpenOptionsPanel activate it.
    /// </summary>
    public void CloseOptionsPanel()
    {
        OptionsPanel.SetActive(false);
    }
    public void backgroundWhite()
    {
        Camera.main.backgroundColor = Color.white;
    }
    /// <summary>
    /// Destroys each active object whose name has at least 12 characters and starts with the pm()
    /// prefix. ChangeMatPlane and WaitSave match the same prefix. Destroy takes effect after the
    /// current update, so the array from FindObjectsByType stays valid for the whole loop. Inactive
    /// objects are not found and survive.
    /// </summary>
    public void DeletePlane()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goWalls = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goWalls)
        {
            if (go.name.Length >= 12)
            {
                if (go.name.StartsWith(BarKeys.StringTable.pm()))
                {
                    Destroy(go);
                }
            }
        }
    }
    /// <summary>
    /// Toggles DeletePanel; ToggleDeletePanelA forwards here.
    /// </summary>
    public void OpenDeletePanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (DeletePanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!DeletePanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            DeletePanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            DeletePanel.SetActive(true);
            SmartSoilNetPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Starts WaitSave. A coroutine runs up to its first yield inside StartCoroutine, so the whole
    /// scan and every Destroy call happen during this call. PlaneCleaner and StartCleanupRoutineB
    /// do the same.
    /// </summary>
    public void StartCleanupRoutineA()
    {
        StartCoroutine(WaitSave());
    }

    /// <summary>
    /// Creates a CameraController and starts its ShowMessage coroutine on InfoPanel. languageIndex
    /// 0 or 1 picks which table string and number are passed, and any other value starts nothing.
    /// </summary>
    public void PlayInfoAnimationA()
    {
        CameraController cameraController = new CameraController();
        if (languageIndex == 0)
        {
            StartCoroutine(cameraController.ShowMessage(InfoPanel, BarKeys.StringTable.edh(), -7726f));
        }
        if (languageIndex == 1)
        {
            StartCoroutine(cameraController.ShowMessage(InfoPanel, BarKeys.StringTable.edi(), -4958f));
        }
    }
    /// <summary>
    /// Destroys active objects with names of at least 12 characters that start with the dzq()
    /// prefix.
    /// </summary>
    public void DeleteArchWall()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goWalls = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goWalls)
        {
            if (go.name.Length >= 12)
            {
                if (go.name.StartsWith(BarKeys.StringTable.dzq()))
                {
                    Destroy(go);
                }
            }
        }
    }

    /// <summary>
    /// Same delete pattern, but the name must have at least 30 characters and start with the edo()
    /// prefix.
    /// </summary>
    public void DeleteNamedObjectsB()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goWalls = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goWalls)
        {
            if (go.name.Length >= 30)
            {
                if (go.name.StartsWith(BarKeys.StringTable.edo()))
                {
                    Destroy(go);
                }
            }
        }
    }
    /// <summary>
    /// Same Hard/None swap as ToggleLightShadowA. ToggleLightShadowB forwards here.
    /// </summary>
    public void OnOffShadow()
    {
        int shadowis = 0;
        if (lightShadow.GetComponent<Light>().shadows == LightShadows.Hard)
        {
            shadowis = 1;
        }
        if (lightShadow.GetComponent<Light>().shadows == LightShadows.None)
        {
            shadowis = 2;
        }

        if (shadowis == 1)
        {
            lightShadow.GetComponent<Light>().shadows = LightShadows.None;
        }
        if (shadowis == 2)
        {
            lightShadow.GetComponent<Light>().shadows = LightShadows.Hard;
        }
    }
    /// <summary>
    /// Forwards to OpenMoveObjectsPanel, so the license check and toggle behaviour are the same;
    /// ToggleMoveObjectsPanelB does the same.
    /// </summary>
    public void ToggleMoveObjectsPanel()
    {
        OpenMoveObjectsPanel();
    }
    /// <summary>
    /// Toggles WallPanel; ToggleWallPanelA to D forward here.
    /// </summary>
    public void OpenWallPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (WallPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!WallPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            WallPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            WallPanel.SetActive(true);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// CloseExitPanel, CloseExitPanelA, B, C and D all deactivate ExitPanel. OpenExitPanel,
    /// OpenExitPanelA, B, C and D activate it, with no license check.
    /// </summary>
    public void CloseExitPanel()
    {
        ExitPanel.SetActive(false);
    }
    public void DismissInfoPanel()
    {
        infoPanel.SetActive(false);
    }
    /// <summary>
    /// Toggles MoveObjectsPanel. Its list of panels to hide is the same tool set as the others,
    /// only in a different order; the order does not change the end state.
    /// </summary>
    public void OpenMoveObjectsPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (MoveObjectsPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!MoveObjectsPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            MoveObjectsPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            MoveObjectsPanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            CombinePanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Destroys active objects with names of at least 12 characters that start with the pz()
    /// prefix.
    /// </summary>
    public void DeletePylons()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goWalls = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goWalls)
        {
            if (go.name.Length >= 12)
            {
                if (go.name.StartsWith(BarKeys.StringTable.pz()))
                {
                    Destroy(go);
                }
            }
        }
    }
    /// <summary>
    /// Gives every slot of each matching renderer the one chosen material. The match uses the same
    /// name test as DeletePlane. The flag is flipped first: with the default false, the first call
    /// applies transparentMaterial and the second applies normalMaterial.
    /// </summary>
    public void ChangeMatPlane()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goWalls = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goWalls)
        {
            if (go.name.Length >= 12)
            {
                if (go.name.StartsWith(BarKeys.StringTable.pm()))
                {
                    Renderer renderer = go.GetComponent<Renderer>();

                    if (renderer != null)
                    {
                        // The material is chosen once per object from the already-flipped flag, so
                        // all matched objects receive the same one.
                        Material targetMaterial = clickChangeWallColor ? transparentMaterial : normalMaterial;
                        // Sizing the new array from sharedMaterials keeps the sub-mesh count. A
                        // renderer with three slots gets three copies of the target material.
                        Material[] newMaterials = new Material[renderer.sharedMaterials.Length];
                        for (int i = 0; i < newMaterials.Length; i++)
                        {
                            newMaterials[i] = targetMaterial;
                        }
                        // Assigning sharedMaterials swaps the renderer's references without
                        // creating per-renderer material instances.
                        renderer.sharedMaterials = newMaterials;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the slider's MinValue and MaxValue into the two labels after a table-string prefix.
    /// Math.Round(..., 1) uses the double overload with banker's rounding: 2.46 shows as 2.5, and
    /// 2.25 shows as 2.2. The number is formatted with the current culture's decimal separator.
    /// </summary>
    public void UpdateBoxColider1()
    {
        XValueLabel.text = BarKeys.StringTable.edv() + Math.Round(CoordBoxSlider.MinValue, 1);
        YValueLabel.text = BarKeys.StringTable.edw() + Math.Round(CoordBoxSlider.MaxValue, 1);
    }
    /// <summary>
    /// The dropdown text is copied into ZcoordPilon before the toggle decision, so it is copied on
    /// both the open and the close path. It is only skipped when there is no license.
    /// ToggleEditPylonPanel forwards here.
    /// </summary>
    public void OpenEditPylonPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        // PylonTypeDropdown.value indexes options directly, so an empty options list throws
        // ArgumentOutOfRangeException before the panel toggles.
        string selectedText = PylonTypeDropdown.options[PylonTypeDropdown.value].text;
        ZcoordPilon.text = selectedText.ToString();

        int openPanel = 0;
        if (EditPylonPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!EditPylonPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            EditPylonPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(false);
            EditPylonPanel.SetActive(true);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            PipePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            PlanePanel.SetActive(false);
            HolePlanePanel.SetActive(false);
            AreaArm.SetActive(false);
            WallPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// ShowOptionsPanelA, B, C and D and OpenOptionsPanel only activate OptionsPanel. None of them
    /// hides any tool panel.
    /// </summary>
    public void ShowOptionsPanelA()
    {
        OptionsPanel.SetActive(true);
    }
    public void ShowOptionsPanelB()
    {
        OptionsPanel.SetActive(true);
    }
    /// <summary>
    /// Same language-indexed ShowMessage call as PlayInfoAnimationA, with its own pair of table
    /// strings. Both languages pass the same 5000f.
    /// </summary>
    public void InfoSaveCaptures()
    {
        CameraController cameraController = new CameraController();
        if (languageIndex == 0)
        {
            StartCoroutine(cameraController.ShowMessage(InfoPanel, BarKeys.StringTable.edk(), 5000f));
        }
        if (languageIndex == 1)
        {
            StartCoroutine(cameraController.ShowMessage(InfoPanel, BarKeys.StringTable.edl(), 5000f));
        }
    }
    public void ShowOptionsPanelC()
    {
        OptionsPanel.SetActive(true);
    }
    /// <summary>
    /// Same pattern again, with another pair of table strings and a different number for each
    /// language.
    /// </summary>
    public void PlayInfoAnimationB()
    {
        CameraController cameraController = new CameraController();
        if (languageIndex == 0)
        {
            StartCoroutine(cameraController.ShowMessage(InfoPanel, BarKeys.StringTable.edr(), 2248f));
        }
        if (languageIndex == 1)
        {
            StartCoroutine(cameraController.ShowMessage(InfoPanel, BarKeys.StringTable.eds(), 2956f));
        }
    }
    /// <summary>
    /// Toggles SpecificationPanel; ToggleSpecificationPanelA, B and C forward here.
    /// </summary>
    public void OpenSpecificationPanelPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (SpecificationPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!SpecificationPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            SpecificationPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            SpecificationPanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Toggles CombinePanel under the same license and activeInHierarchy rules.
    /// </summary>
    public void OpenCombinePanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (CombinePanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!CombinePanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            CombinePanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            CombinePanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Same label update as UpdateBoxColider1 but with the ede() and edf() prefixes.
    /// UpdateBoxSliderLabelsB, C and D differ only in their prefixes.
    /// </summary>
    public void UpdateBoxSliderLabels()
    {
        XValueLabel.text = BarKeys.StringTable.ede() + Math.Round(CoordBoxSlider.MinValue, 1);
        YValueLabel.text = BarKeys.StringTable.edf() + Math.Round(CoordBoxSlider.MaxValue, 1);
    }
    public void DismissInfoPanelAlt()
    {
        infoPanel.SetActive(false);
    }
    /// <summary>
    /// Toggles OsiPanel.
    /// </summary>
    public void OpenOsiPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (OsiPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!OsiPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            OsiPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Toggles CADpanel; ToggleCadPanelB, C and D forward here.
    /// </summary>
    public void OpenCADPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (CADpanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!CADpanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            CADpanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            CADpanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    public void SetBackgroundWhiteA()
    {
        Camera.main.backgroundColor = Color.white;
    }
    public void DismissInfoPanelB()
    {
        infoPanel.SetActive(false);
    }
    public void DismissInfoPanelC()
    {
        infoPanel.SetActive(false);
    }
    /// <summary>
    /// Unlike the toggles, this always shows EditLevelPos and hides the tool panels, so a second
    /// call keeps it open. Only CloseEditLevelPos hides EditLevelPos again; the tool toggles never
    /// touch it, so it can stay open beside them.
    /// </summary>
    public void OpenEditLevelPos()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        EditLevelPos.SetActive(true);

        SmartCityPanel.SetActive(false);
        CombinePanel.SetActive(false);
        MoveObjectsPanel.SetActive(false);
        SpecificationPanel.SetActive(false);
        BuildingSolverPanel.SetActive(false);
        CADpanel.SetActive(false);
        OsiPanel.SetActive(false);
        WallPanel.SetActive(false);
        PipePanel.SetActive(false);
        AreaArm.SetActive(false);
        HolePlanePanel.SetActive(false);
        PlanePanel.SetActive(false);
        ArrayPanel.SetActive(false);
        EditPylonPanel.SetActive(false);
        SaveOpenPanel.SetActive(false);
        FEMnetPanel.SetActive(false);
        SmartPylonPanel.SetActive(false);
        SmartSoilNetPanel.SetActive(false);
        DeletePanel.SetActive(false);
    }
    /// <summary>
    /// Destroys active objects with names of at least 12 characters that start with the qb()
    /// prefix.
    /// </summary>
    public void DeleteConcrWall()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goWalls = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goWalls)
        {
            if (go.name.Length >= 12)
            {
                if (go.name.StartsWith(BarKeys.StringTable.qb()))
                {
                    Destroy(go);
                }
            }
        }
    }
    public void OpenExitPanelA()
    {
        ExitPanel.SetActive(true);
    }
    /// <summary>
    /// Toggles AreaArm; ToggleAreaArmPanelA forwards here.
    /// </summary>
    public void OpenAreaArm()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (AreaArm.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!AreaArm.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            AreaArm.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(false);
            AreaArm.SetActive(true);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            PipePanel.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            WallPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    public void UpdateBoxSliderLabelsB()
    {
        XValueLabel.text = BarKeys.StringTable.edt() + Math.Round(CoordBoxSlider.MinValue, 1);
        YValueLabel.text = BarKeys.StringTable.edu() + Math.Round(CoordBoxSlider.MaxValue, 1);
    }

    public void ShowOptionsPanelD()
    {
        OptionsPanel.SetActive(true);
    }

    public void HideOptionsPanelA()
    {
        OptionsPanel.SetActive(false);
    }
    public void OpenOptionsPanel()
    {
        OptionsPanel.SetActive(true);
    }
    public void HideOptionsPanelB()
    {
        OptionsPanel.SetActive(false);
    }

    public void SetBackgroundWhiteC()
    {
        Camera.main.backgroundColor = Color.white;
    }
    /// <summary>
    /// Toggles PipePanel; TogglePipePanelA forwards here.
    /// </summary>
    public void OpenPipePanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (PipePanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!PipePanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            PipePanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(false);
            PipePanel.SetActive(true);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            WallPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Toggles FEMnetPanel.
    /// </summary>
    public void OpenFEMnetPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (FEMnetPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!FEMnetPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            FEMnetPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            FEMnetPanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    public void SetBackgroundWhiteD()
    {
        Camera.main.backgroundColor = Color.white;
    }
    /// <summary>
    /// Same body as ChangedNumLevel, copying the building-solver level count into the pylon field.
    /// </summary>
    public void CopyBuildingLevelsToPylon()
    {
        int LevelCountAlll = int.Parse(NumLevelBuildingSolver.text.Trim());
        NumLevelCreatePylon.text = LevelCountAlll.ToString();
    }
    /// <summary>
    /// Snaps the typed length down to a multiple of ten and writes it back. A result above 800 or
    /// below 140 then overwrites the field with a table string. Empty or non-numeric input throws
    /// and leaves the text as typed.
    /// </summary>
    public void ChangedPilonLenth()
    {
        // Integer division truncates toward zero, so 347 becomes 340 and -15 becomes -10. 1234
        // becomes 1230 and then hits the upper limit; 95 becomes 90 and hits the lower limit.
        // Exactly 800 and 140 are kept.
        int pilonLenth = (int.Parse(PilonLenth.text.Trim())) / 10 * 10;
        PilonLenth.text = pilonLenth.ToString();
        if (pilonLenth > 800)
        {
            PilonLenth.text = BarKeys.StringTable.edx();
        }
        if (pilonLenth < 140)
        {
            PilonLenth.text = BarKeys.StringTable.edy();
        }
    }
    /// <summary>
    /// Toggles BuildingSolverPanel.
    /// </summary>
    public void OpenBuildingSolverPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (BuildingSolverPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!BuildingSolverPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            BuildingSolverPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            MoveObjectsPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            CombinePanel.SetActive(false);
            BuildingSolverPanel.SetActive(true);
            SpecificationPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles HolePlanePanel; ToggleHolePlanePanelA, B and C forward here.
    /// </summary>
    public void OpenHolePlanePanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (HolePlanePanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!HolePlanePanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            HolePlanePanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(false);
            HolePlanePanel.SetActive(true);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            PipePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            AreaArm.SetActive(false);
            WallPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Makes the slider interactable exactly when the toggle is on. The two ifs cover both states,
    /// so every call syncs the slider. UpdateArmSwayState forwards here.
    /// </summary>
    public void OnOffSglagivanieARM()
    {
        if (!TglArmSglagivanie.isOn)
        {
            sliderARM.GetComponent<Slider>().interactable = false;
        }

        if (TglArmSglagivanie.isOn)
        {
            sliderARM.GetComponent<Slider>().interactable = true;
        }
    }

    public void UpdateBoxSliderLabelsC()
    {
        XValueLabel.text = BarKeys.StringTable.eef() + Math.Round(CoordBoxSlider.MinValue, 1);
        YValueLabel.text = BarKeys.StringTable.eeg() + Math.Round(CoordBoxSlider.MaxValue, 1);
    }
    public void CloseExitPanelA()
    {
        ExitPanel.SetActive(false);
    }
    public void CloseExitPanelB()
    {
        ExitPanel.SetActive(false);
    }
    /// <summary>
    /// Same as StartCleanupRoutineA: the WaitSave scan runs at once inside this call.
    /// </summary>
    public void PlaneCleaner()
    {
        StartCoroutine(WaitSave());
    }

    /// <summary>
    /// Toggles SmartPylonPanel; ToggleSmartPylonPanelA to D forward here.
    /// </summary>
    public void OpenSmartPylonPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (SmartPylonPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!SmartPylonPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            SmartPylonPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            SmartPylonPanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Copies the FEM net level count, normalized, into the pylon level field. Bad input throws and
    /// leaves the target unchanged.
    /// </summary>
    public void CopyFemLevelsToPylonA()
    {
        int LevelCountAlll = int.Parse(NumLevelFEMnet.text.Trim());
        NumLevelCreatePylon.text = LevelCountAlll.ToString();
    }
    /// <summary>
    /// Toggles SmartSoilNetPanel; ToggleSmartSoilNetPanelA and B forward here.
    /// </summary>
    public void OpenSmartSoilNetPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (SmartSoilNetPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!SmartSoilNetPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            SmartSoilNetPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            SmartSoilNetPanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Removes matching objects that have no usable mesh. The name must be 12 to 39 characters
    /// long, and its first 12 characters must equal the pm() prefix. The MeshFilter's mesh is
    /// checked first: if it exists, the object is destroyed only when that mesh has no triangles,
    /// and the collider is not consulted. Otherwise the MeshCollider's mesh is checked the same
    /// way. With neither mesh, the object is destroyed outright. Each branch logs its own table
    /// string.
    /// </summary>
    private System.Collections.IEnumerator WaitSave()
    {
        GameObject[] goPilon = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goPilon)
        {
            // The lower bound guarantees at least 12 characters, so Substring(0, 12) cannot throw
            // ArgumentOutOfRangeException. Names of 40 or more characters are skipped even if they
            // start with the prefix.
            if (go.name.Length < 40 && go.name.Length > 11)
            {
                if (go.name.Substring(0, 12) == BarKeys.StringTable.pm())
                {
                    MeshFilter filter = go.GetComponent<MeshFilter>();
                    MeshCollider collider = go.GetComponent<MeshCollider>();
                    if (filter != null && filter.sharedMesh != null)
                    {
                        Mesh mesh = filter.sharedMesh;
                        // mesh.triangles returns an array, so a mesh with vertices but no triangle
                        // indices counts as empty.
                        if (mesh.triangles == null || mesh.triangles.Length == 0)
                        {
                            Destroy(go);
                            Debug.Log(BarKeys.StringTable.ecz());
                        }
                    }
                    else if (collider != null && collider.sharedMesh != null)
                    {
                        Mesh mesh = collider.sharedMesh;
                        if (mesh.triangles == null || mesh.triangles.Length == 0)
                        {
                            Destroy(go);
                            Debug.Log(BarKeys.StringTable.eda());
                        }
                    }
                    else
                    {
                        Destroy(go);
                        Debug.Log(BarKeys.StringTable.edb());
                    }
                }
            }
        }
        // The wait comes after the loop, so it only delays the coroutine's end; the destruction
        // work is already done by then.
        yield return new WaitForSeconds(0.000001f);
    }

    /// <summary>
    /// Forwards to OpenEditPylonPanel, including its dropdown copy.
    /// </summary>
    public void ToggleEditPylonPanel()
    {
        OpenEditPylonPanel();
    }

    /// <summary>
    /// Same material swap as ChangeMatPlane, but for names starting with the edd() prefix and with
    /// no minimum name length. Because both methods flip the same flag, alternating between them
    /// gives each one the opposite material from its own previous call.
    /// </summary>
    public void ToggleTransparentMaterials()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goObjects)
        {
            if (go.name.StartsWith(BarKeys.StringTable.edd()))
            {
                Renderer renderer = go.GetComponent<Renderer>();
                if (renderer != null)
                {
                    Material targetMaterial = clickChangeWallColor ? transparentMaterial : normalMaterial;
                    Material[] newMaterials = new Material[renderer.sharedMaterials.Length];
                    for (int i = 0; i < newMaterials.Length; i++)
                    {
                        newMaterials[i] = targetMaterial;
                    }
                    renderer.sharedMaterials = newMaterials;
                }
            }
        }
    }

    /// <summary>
    /// Destroys active objects whose names have at least 90 characters and start with the edg()
    /// prefix.
    /// </summary>
    public void DeleteNamedObjectsA()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goObjects)
        {
            if (go.name.Length >= 90 && go.name.StartsWith(BarKeys.StringTable.edg()))
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Same delete pattern, with a minimum of 86 characters and the eec() prefix.
    /// </summary>
    public void DeleteNamedObjectsC()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goObjects)
        {
            if (go.name.Length >= 86 && go.name.StartsWith(BarKeys.StringTable.eec()))
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Minimum of 62 characters, with the edn() prefix.
    /// </summary>
    public void DeleteNamedObjectsD()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goObjects)
        {
            if (go.name.Length >= 62 && go.name.StartsWith(BarKeys.StringTable.edn()))
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Minimum of 62 characters, with the edz() prefix.
    /// </summary>
    public void DeleteNamedObjectsE()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goObjects)
        {
            if (go.name.Length >= 62 && go.name.StartsWith(BarKeys.StringTable.edz()))
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// The only delete method with no length test: any active object whose name starts with the
    /// edq() prefix is destroyed.
    /// </summary>
    public void DeleteNamedObjectsF()
    {
        clickChangeWallColor = !clickChangeWallColor;
        GameObject[] goObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject go in goObjects)
        {
            if (go.name.StartsWith(BarKeys.StringTable.edq()))
            {
                Destroy(go);
            }
        }
    }

    /// <summary>
    /// Toggles SaveOpenPanel; ToggleSaveOpenPanelA forwards here.
    /// </summary>
    public void OpenSaveOpenPanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (SaveOpenPanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!SaveOpenPanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            SaveOpenPanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            SaveOpenPanel.SetActive(true);
            SmartCityPanel.SetActive(false);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            CADpanel.SetActive(false);
            OsiPanel.SetActive(false);
            WallPanel.SetActive(false);
            PipePanel.SetActive(false);
            AreaArm.SetActive(false);
            HolePlanePanel.SetActive(false);
            PlanePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    public void ToggleSaveOpenPanelA()
    {
        OpenSaveOpenPanel();
    }

    /// <summary>
    /// Toggles PlanePanel under the same license and activeInHierarchy rules.
    /// </summary>
    public void OpenEditPlanePanel()
    {
        if (!LicenseGate.IsLicensed())
        {
            return;
        }
        int openPanel = 0;
        if (PlanePanel.activeInHierarchy)
        {
            openPanel = 1;
        }
        if (!PlanePanel.activeInHierarchy)
        {
            openPanel = 2;
        }
        if (openPanel == 1)
        {
            PlanePanel.SetActive(false);
        }
        if (openPanel == 2)
        {
            OsiPanel.SetActive(false);
            PlanePanel.SetActive(true);
            CombinePanel.SetActive(false);
            MoveObjectsPanel.SetActive(false);
            SpecificationPanel.SetActive(false);
            BuildingSolverPanel.SetActive(false);
            PipePanel.SetActive(false);
            ArrayPanel.SetActive(false);
            EditPylonPanel.SetActive(false);
            HolePlanePanel.SetActive(false);
            AreaArm.SetActive(false);
            WallPanel.SetActive(false);
            CADpanel.SetActive(false);
            SaveOpenPanel.SetActive(false);
            FEMnetPanel.SetActive(false);
            SmartPylonPanel.SetActive(false);
            SmartCityPanel.SetActive(false);
            SmartSoilNetPanel.SetActive(false);
            DeletePanel.SetActive(false);
        }
    }

    /// <summary>
    /// ToggleSmartCityPanelB and ToggleSmartCityPanelD both forward to OpenSmartCityPanel.
    /// </summary>
    public void ToggleSmartCityPanelB()
    {
        OpenSmartCityPanel();
    }

    public void ToggleSmartCityPanelD()
    {
        OpenSmartCityPanel();
    }

    /// <summary>
    /// ToggleSpecificationPanelA, B and C each forward to OpenSpecificationPanelPanel with no extra
    /// work.
    /// </summary>
    public void ToggleSpecificationPanelA()
    {
        OpenSpecificationPanelPanel();
    }

    public void ToggleSpecificationPanelB()
    {
        OpenSpecificationPanelPanel();
    }

    public void ToggleSpecificationPanelC()
    {
        OpenSpecificationPanelPanel();
    }

    /// <summary>
    /// Both SmartSoilNet forwards call the same license-gated toggle.
    /// </summary>
    public void ToggleSmartSoilNetPanelA()
    {
        OpenSmartSoilNetPanel();
    }

    public void ToggleSmartSoilNetPanelB()
    {
        OpenSmartSoilNetPanel();
    }

    /// <summary>
    /// The four wall forwards all reach OpenWallPanel, so pressing two different buttons in a row
    /// opens and then closes the panel.
    /// </summary>
    public void ToggleWallPanelA()
    {
        OpenWallPanel();
    }

    public void ToggleWallPanelB()
    {
        OpenWallPanel();
    }

    public void ToggleWallPanelC()
    {
        OpenWallPanel();
    }

    public void ToggleWallPanelD()
    {
        OpenWallPanel();
    }

    /// <summary>
    /// The three CAD forwards share OpenCADPanel's toggle state, which is read from CADpanel
    /// itself.
    /// </summary>
    public void ToggleCadPanelB()
    {
        OpenCADPanel();
    }

    public void ToggleCadPanelC()
    {
        OpenCADPanel();
    }

    public void ToggleCadPanelD()
    {
        OpenCADPanel();
    }

    /// <summary>
    /// ToggleSmartPylonPanelA to D forward to OpenSmartPylonPanel.
    /// </summary>
    public void ToggleSmartPylonPanelA()
    {
        OpenSmartPylonPanel();
    }

    public void ToggleSmartPylonPanelB()
    {
        OpenSmartPylonPanel();
    }

    public void ToggleSmartPylonPanelC()
    {
        OpenSmartPylonPanel();
    }

    public void ToggleSmartPylonPanelD()
    {
        OpenSmartPylonPanel();
    }

    /// <summary>
    /// Three forwards to OpenHolePlanePanel.
    /// </summary>
    public void ToggleHolePlanePanelA()
    {
        OpenHolePlanePanel();
    }

    public void ToggleHolePlanePanelB()
    {
        OpenHolePlanePanel();
    }

    public void ToggleHolePlanePanelC()
    {
        OpenHolePlanePanel();
    }

    public void ToggleDeletePanelA()
    {
        OpenDeletePanel();
    }

    public void ToggleAreaArmPanelA()
    {
        OpenAreaArm();
    }

    public void ToggleMoveObjectsPanelB()
    {
        OpenMoveObjectsPanel();
    }

    public void TogglePipePanelA()
    {
        OpenPipePanel();
    }

    /// <summary>
    /// CloseAllPanelsA to D reach CloseEditLevelPos, which needs no license.
    /// </summary>
    public void CloseAllPanelsA()
    {
        CloseEditLevelPos();
    }

    public void CloseAllPanelsB()
    {
        CloseEditLevelPos();
    }

    public void CloseAllPanelsC()
    {
        CloseEditLevelPos();
    }

    public void CloseAllPanelsD()
    {
        CloseEditLevelPos();
    }

    /// <summary>
    /// Both black-background methods need a camera tagged MainCamera, like backgroundBlack.
    /// </summary>
    public void SetBackgroundBlackA()
    {
        Camera.main.backgroundColor = Color.black;
    }

    public void SetBackgroundBlackB()
    {
        Camera.main.backgroundColor = Color.black;
    }

    /// <summary>
    /// The exit panel openers only activate ExitPanel; tool panels keep their state.
    /// </summary>
    public void OpenExitPanel()
    {
        ExitPanel.SetActive(true);
    }

    public void OpenExitPanelB()
    {
        ExitPanel.SetActive(true);
    }

    public void OpenExitPanelC()
    {
        ExitPanel.SetActive(true);
    }

    public void OpenExitPanelD()
    {
        ExitPanel.SetActive(true);
    }

    public void CloseExitPanelC()
    {
        ExitPanel.SetActive(false);
    }

    public void CloseExitPanelD()
    {
        ExitPanel.SetActive(false);
    }

    /// <summary>
    /// Resyncs the ARM slider's interactable flag with the toggle.
    /// </summary>
    public void UpdateArmSwayState()
    {
        OnOffSglagivanieARM();
    }

    /// <summary>
    /// Third entry point to the WaitSave clean-up.
    /// </summary>
    public void StartCleanupRoutineB()
    {
        StartCoroutine(WaitSave());
    }

    /// <summary>
    /// CopyFemLevelsToPylonB and CopyFemLevelsToPylonC both reach ChangedNumLevelFEMnet.
    /// </summary>
    public void CopyFemLevelsToPylonB()
    {
        ChangedNumLevelFEMnet();
    }

    public void CopyFemLevelsToPylonC()
    {
        ChangedNumLevelFEMnet();
    }

    /// <summary>
    /// Reaches ChangedNumLevel, the building-solver copy.
    /// </summary>
    public void CopyBuildingLevelsToPylonB()
    {
        ChangedNumLevel();
    }

    /// <summary>
    /// Label update with the eea() and eeb() prefixes, using the same rounding as the other label
    /// methods.
    /// </summary>
    public void UpdateBoxSliderLabelsD()
    {
        XValueLabel.text = BarKeys.StringTable.eea() + Math.Round(CoordBoxSlider.MinValue, 1);
        YValueLabel.text = BarKeys.StringTable.eeb() + Math.Round(CoordBoxSlider.MaxValue, 1);
    }

    /// <summary>
    /// Forwards to OnOffShadow, so Soft shadows are again left unchanged.
    /// </summary>
    public void ToggleLightShadowB()
    {
        OnOffShadow();
    }

    /// <summary>
    /// Unlike ChangeGroundPos, this sets z as well as y, and only x is kept. With the negative
    /// second divisor, y works out to PosGound/6601 + Hfound/2993, and z is PosGound/6601. Example:
    /// PosGound 6601 and Hfound 2993 give posArmGoundEdit 1 and hFound -1, so y = 2 and z = 1. A
    /// parse failure throws before the transform changes.
    /// </summary>
    public void ChangeGroundPosAlt()
    {
        float posArmGoundEdit = float.Parse(PosGound.text.Trim()) / 6601f;
        float hFound = float.Parse(Hfound.text.Trim()) / -2993f;
        Vector3 GroundPos = Ground.transform.position;
        Ground.transform.position = new Vector3(GroundPos.x, posArmGoundEdit - hFound, posArmGoundEdit);
    }

    /// <summary>
    /// Passed to BinaryFormatter in Start, so the deserializer resolves no type other than int[].
    /// </summary>
    private sealed class IntArrayOnlyBinder : SerializationBinder
    {
        /// <summary>
        /// Only typeName is compared; assemblyName is ignored. typeof(int[]).FullName is
        /// "System.Int32[]", so that exact name maps to int[].
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(int[]).FullName)
            {
                return typeof(int[]);
            }
            // Any other type name stops deserialization with a SerializationException that carries
            // the rejected name. The exception propagates out of Start.
            throw new SerializationException(typeName);
        }
    }
}
