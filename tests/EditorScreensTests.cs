/*
 * These tests drive the editor's panel, main-screen, gallery and level-setup components with Run
 * commands (open, set, call, frames, wait, load), then check their effects on GameObjects, UI text
 * and files under DataPath. Most components find their inputs, labels and lists by name, so each
 * test creates those objects before it opens or calls the component. Save and load tests write a
 * model, reload the scene with "load Main", rebuild the main-screen objects and read the model
 * back. Load and delete handlers act on whatever is selected, so the test selects a thumbnail
 * first. Language(index) writes the language choice where captions or messages are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BarKeys;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own objects and runs its steps through the inherited Run, then reads files
/// back from DataPath.
/// </summary>
public class EditorScreensTests : Scene
{
    // The language file as the launcher's LanguageSelector writes it.
    static void Language(int index) =>
        Run("open LanguageSelector", "call Langvich.Dropdown.AddOptions a,b", $"set Langvich.Dropdown.value {index}",
            "call LanguageSelector.RecordLangVal");

    /// <summary>
    /// Setting transform.parent keeps the new object's world position. Because the child is
    /// returned, calls can be nested to build a named path, as the message label is built below.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.parent = parent.transform;
        return go;
    }

    [Fact]
    public void ToolbarShowsOnePanelAtATimeUntilTheLicenceCheckComesBackRefused()
    {
        // The gate starts licensed and stays so while its first check is on the network.
        Run("open LanguageSelector", "open PanelController", "call PanelController.CloseEditLevelPos", "call PanelController.OpenWallPanel");
        var panels = UnityEngine.Object.FindObjectOfType<PanelController>();
        Assert.Equal(new[] { true, false }, new[] { panels.WallPanel.activeSelf, panels.PipePanel.activeSelf });
        // Opening the pipe panel hides the wall panel. Calling OpenPipePanel again hides the pipe
        // panel itself, so in these steps at most one of the two is ever shown.
        Run("call PanelController.OpenPipePanel");
        Assert.Equal(new[] { false, true }, new[] { panels.WallPanel.activeSelf, panels.PipePanel.activeSelf });
        Run("call PanelController.OpenPipePanel");
        Assert.False(panels.PipePanel.activeSelf);

        // By the check's time-out the stand-in server's refusal has come (or the check gave up).
        Run("wait 30", "call PanelController.OpenWallPanel");
        Assert.False(panels.WallPanel.activeSelf);
    }

    [Fact]
    public void ToolbarViewSettingsDeletesScreenshotAndMessages()
    {
        // The message checked at the end of the test is the one for language 1.
        Language(1);
        // These inputs feed the last steps. With PosGound 2500 and Hfound 600, the ground y
        // becomes (2500 - 600) / 1000 = 1.9 m. The level "007" comes back as "7".
        Run("new Cam Camera", "open PanelController", "set lightShadow.Light.shadows Hard",
            "set Ground.transform.position 3,0,4", "set PosGound.TMP_InputField.text 2500", "set Hfound.TMP_InputField.text 600",
            "set NumLevelBuildingSolver.TMP_InputField.text 007");
        var panels = UnityEngine.Object.FindObjectOfType<PanelController>();
        // A slab and a pylon as the modelling tools name them (prefix, time, random number).
        var slab = GameObject.CreatePrimitive(PrimitiveType.Cube);
        slab.name = StringTable.pm() + StringTable.nj() + "42";
        var pylon = GameObject.CreatePrimitive(PrimitiveType.Cube);
        pylon.name = StringTable.pz() + StringTable.nj() + "43";
        // InfoPanel > Canvas > Name Panel > Panel > "Text (TMP) name", where messages go.
        GameObject label = Child(Child(Child(Child(GameObject.Find("InfoPanel"), "Canvas"), "Name Panel"), "Panel"), "Text (TMP) name", typeof(TextMeshProUGUI));

        Run("call PanelController.backgroundBlack");
        Assert.Equal(Color.black, Camera.main.backgroundColor);
        Run("call PanelController.SetBackgroundWhiteB", "call PanelController.OnOffShadow");
        Assert.Equal(Color.white, Camera.main.backgroundColor);
        Assert.Equal(LightShadows.None, panels.lightShadow.GetComponent<Light>().shadows);

        // Destroy only takes effect at the end of the frame, so the frame must pass before the
        // destroyed pylon compares false. The slab, named with a different prefix, survives.
        Run("call PanelController.DeletePylons", "frames 1");
        Assert.False(pylon);
        Assert.True(slab);
        // The delete flipped the shared flag, so the next swap puts the normal material back.
        Run("call PanelController.ChangeMatPlane");
        Assert.Same(panels.normalMaterial, slab.GetComponent<Renderer>().sharedMaterial);
        // A second swap returns to the transparent material, so ChangeMatPlane alternates between
        // the two materials on each call.
        Run("call PanelController.ChangeMatPlane");
        Assert.Same(panels.transparentMaterial, slab.GetComponent<Renderer>().sharedMaterial);

        // CaptureScreenShot writes exactly one file into the eed folder. InfoSaveCaptures puts its
        // message on the nested label built above. The last two calls read the inputs that were
        // set at the start.
        Run("call PanelController.CaptureScreenShot", "call PanelController.InfoSaveCaptures",
            "call PanelController.ChangeGroundPos", "call PanelController.ChangedNumLevel");
        Assert.Single(Directory.GetFiles(DataPath + StringTable.eed()));
        Assert.Equal(StringTable.edl(), label.GetComponent<TextMeshProUGUI>().text);
        Vector3 ground = panels.Ground.transform.position;
        // x and z keep the 3 and 4 that were set, and only y is replaced: 2500 - 600 mm = 1.9 m.
        Assert.Equal(new[] { 3f, 1.9f, 4f }, new[] { ground.x, ground.y, ground.z });
        Assert.Equal("7", panels.NumLevelCreatePylon.text);
    }

    [Theory]
    [InlineData("347", "340")]
    [InlineData("805", "800")]
    [InlineData("810", "edx")]
    [InlineData("139", "edy")]
    public void PylonLengthIsRoundedDownTo10AndOutOfRangeTextReplaced(string typed, string shown)
    {
        // 347 becomes 340 and 805 becomes 800. 810 and 139 lie outside the accepted range, so the
        // field's text is replaced by a message.
        Run("open PanelController", $"set PilonLenth.TMP_InputField.text {typed}", "call PanelController.ChangedPilonLenth");
        // Attribute arguments must be constants, so the markers "edx" and "edy" are mapped here to
        // the StringTable messages they stand for.
        string expected = shown == "edx" ? StringTable.edx() : shown == "edy" ? StringTable.edy() : shown;
        Assert.Equal(expected, GameObject.Find("PilonLenth").GetComponent<TMP_InputField>().text);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void CaptionsAndTooltipsComeInTheSavedLanguage(int language)
    {
        // The language index picks which element of each caption pair is expected: 0 takes the
        // first and 1 takes the second.
        Language(language);
        Run("open DesignPanelController");
        var captions = UnityEngine.Object.FindObjectOfType<DesignPanelController>();
        Assert.Equal(new[] { StringTable.buk(), StringTable.bul() }[language], captions.SaveFile.text);
        Assert.Equal(new[] { StringTable.cnd(), StringTable.cne() }[language], captions.Info2SSN.text);
        Assert.Equal(new[] { StringTable.cjf(), StringTable.cjg() }[language], captions.TooltipButton1.GetComponent<TooltipHandler>().tooltipText);
        Assert.Equal(new[] { StringTable.ckb(), StringTable.ckc() }[language], captions.TooltipButton12.GetComponent<TooltipHandler>().tooltipText);
    }

    // The labels and the list the main screen finds by name.
    void MainScreen()
    {
        // The controller looks up these objects by name when it opens. LoadPanelContent is the
        // list's parent, and the EventSystem makes EventSystem.current available for Select.
        new GameObject("Название модели 2 (2)", typeof(Text));
        new GameObject("Loaded Ckey 33333");
        new GameObject("LoadPanelContent", typeof(RectTransform));
        new GameObject("ES", typeof(EventSystem));
        // Listed thumbnails are parented under LoadPanelContent, which is where Thumbnail searches
        // for them.
        Run("open MainPanelController", "set MainPanelController.LoadPanel LoadPanelContent");
    }

    /// <summary>
    /// Single throws on zero or several matches, so each lookup also checks that the name occurs
    /// once under the list.
    /// </summary>
    static GameObject Thumbnail(string name) => GameObject.Find("LoadPanelContent").GetComponentsInChildren<Transform>().Single(t => t.name == name).gameObject;

    /// <summary>
    /// The handlers called next act on the selected object, and they work out the model file from
    /// its name.
    /// </summary>
    static void Select(GameObject button) => EventSystem.current.SetSelectedGameObject(button);

    [Fact]
    public void MainScreenSavesAModelListsLoadsAndDeletesIt()
    {
        MainScreen();
        var pylon = new GameObject("Pilon Anchor for Save");
        pylon.transform.position = new Vector3(1f, 0f, 2f);
        foreach (var (axis, load) in new[] { ("X", "10"), ("Y", "20"), ("Z", "30") })
            Child(pylon, "Pilon Load Data" + axis, typeof(Text)).GetComponent<Text>().text = load;
        new GameObject("Wall Anchor for Save").transform.position = new Vector3(4f, 0f, 5f);
        // A LineRenderer starts with two positions, so indexes 0 and 1 can be set without
        // resizing.
        var joint = new GameObject("Pilon Joint for Save", typeof(LineRenderer)).GetComponent<LineRenderer>();
        joint.SetPosition(0, new Vector3(1f, 0f, 2f));
        joint.SetPosition(1, new Vector3(4f, 0f, 5f));
        // A name of "house" gives MassiveOfSavedModels/house.gm.
        Run("set SaveInputField.Text.text house", "set InputScaleValue.InputField.text 0.5",
            "call MainPanelController.SaveAnchorsToFile");
        string file = Path.Combine(DataPath, "MassiveOfSavedModels", "house.gm");
        Assert.True(File.Exists(file));

        // A new session lists the file and loads it back through its thumbnail.
        Run("load Main");
        MainScreen();
        Run("call MainPanelController.LoadStampImagesFromFolder");
        // Each listed model gets children named with a suffix. "3" carries the file-name label,
        // "2" is selected for LoadStats, and "1" is selected for UpdateLoadModel.
        Assert.Equal("house.gm", Thumbnail("house.gm3").GetComponent<Text>().text);
        Select(Thumbnail("house.gm2"));
        Run("call MainPanelController.LoadStats", "call MainPanelController.NameOfModel");

        GameObject loaded = GameObject.Find("Pilon Anchor for Save");
        Assert.Equal(new Vector3(1f, 0f, 2f), loaded.transform.position);
        Assert.Equal(new[] { "10", "20", "30" }, new[] { "X", "Y", "Z" }.Select(a => loaded.transform.Find("Pilon Load Data" + a).GetComponent<Text>().text));
        Assert.Equal(new Vector3(4f, 0f, 5f), GameObject.Find("Wall Anchor for Save").transform.position);
        LineRenderer line = GameObject.Find("Pilon Joint for Save").GetComponent<LineRenderer>();
        Assert.Equal(new[] { new Vector3(1f, 0f, 2f), new Vector3(4f, 0f, 5f) }, new[] { line.GetPosition(0), line.GetPosition(1) });
        // The report name is the file name without its extension.
        Assert.Equal("house", GameObject.Find("ReportName").GetComponent<InputField>().text);

        // An existing model is not overwritten; its delete button removes the file and the list.
        byte[] saved = File.ReadAllBytes(file);
        // Moving the pylon makes any rewrite visible. Identical bytes afterwards show that the
        // second save left the existing file alone.
        loaded.transform.position = Vector3.zero;
        Run("set SaveInputField.Text.text house", "set InputScaleValue.InputField.text 0.5", "call MainPanelController.SaveAnchorsToFile");
        Assert.Equal(saved, File.ReadAllBytes(file));
        Select(Thumbnail("house.gm1"));
        // The frame lets the destroyed thumbnails go, which leaves the list empty.
        Run("call MainPanelController.UpdateLoadModel", "frames 1");
        Assert.False(File.Exists(file));
        Assert.Equal(0, GameObject.Find("LoadPanelContent").transform.childCount);
    }

    // A model saved as above, copied into MassiveOfSavedModels3, loads back through the anchor
    // loader in the same list order: pylons with their loads, arch wall anchors and both joints.
    [Fact]
    public void AnchorLoaderReadsTheSavedListOrder()
    {
        MainScreen();
        // The later indicator test shows that this object is the one LoadAnchorsFromFile shows
        // once a model is loaded.
        new GameObject("2 (3)");
        var pylon = new GameObject("Pilon Anchor for Save");
        pylon.transform.position = new Vector3(1f, 0f, 2f);
        foreach (var (axis, load) in new[] { ("X", "10"), ("Y", "20"), ("Z", "30") })
            Child(pylon, "Pilon Load Data" + axis, typeof(Text)).GetComponent<Text>().text = load;
        new GameObject("Pilon Arch Wall Anchor").transform.position = new Vector3(6f, 0f, 1f);
        foreach (var (name, end) in new[] { ("Pilon Joint for Save", new Vector3(4f, 0f, 5f)), ("Wall Joint for Save", new Vector3(1f, 3f, 2f)) })
        {
            var joint = new GameObject(name, typeof(LineRenderer)).GetComponent<LineRenderer>();
            joint.SetPosition(0, new Vector3(1f, 0f, 2f));
            joint.SetPosition(1, end);
        }
        Run("set SaveInputField.Text.text house", "set InputScaleValue.InputField.text 0.5", "call MainPanelController.SaveAnchorsToFile");
        // This loader reads MassiveOfSavedModels3, so the saved file is copied there.
        Directory.CreateDirectory(Path.Combine(DataPath, "MassiveOfSavedModels3"));
        File.Copy(Path.Combine(DataPath, "MassiveOfSavedModels", "house.gm"), Path.Combine(DataPath, "MassiveOfSavedModels3", "house.gm"));

        Run("load Main");
        MainScreen();
        new GameObject("2 (3)");
        // The selection is named the way an instantiated prefab would be, with "(Clone)" after the
        // file name.
        Select(new GameObject("house.gm(Clone)"));
        Run("call MainPanelController.LoadAnchorsFromFile");

        // Loaded pylon anchors and joints take new names, while the arch wall anchor keeps its
        // saved name.
        GameObject loaded = GameObject.Find("Pilon Anchor (2) (2)");
        Assert.Equal(new Vector3(1f, 0f, 2f), loaded.transform.position);
        // Drawn at the sizes LoadStats draws them: a 0.4 m pylon sphere, 0.11 m wide joints.
        Assert.Equal(new Vector3(0.4f, 0.4f, 0.4f), loaded.transform.localScale);
        Assert.Equal(new[] { "10", "20", "30" }, new[] { "X", "Y", "Z" }.Select(a => loaded.transform.Find("Pilon Load Data" + a).GetComponent<Text>().text));
        Assert.Equal(new Vector3(6f, 0f, 1f), GameObject.Find("Pilon Arch Wall Anchor").transform.position);
        LineRenderer pylonJoint = GameObject.Find("Pilon Joint (2) (2)").GetComponent<LineRenderer>();
        Assert.Equal(new[] { new Vector3(1f, 0f, 2f), new Vector3(4f, 0f, 5f) }, new[] { pylonJoint.GetPosition(0), pylonJoint.GetPosition(1) });
        Assert.Equal(new[] { 0.11f, 0.11f }, new[] { pylonJoint.startWidth, pylonJoint.endWidth });
        LineRenderer wallJoint = GameObject.Find("Wall Joint (2) (2)").GetComponent<LineRenderer>();
        Assert.Equal(new[] { new Vector3(1f, 0f, 2f), new Vector3(1f, 3f, 2f) }, new[] { wallJoint.GetPosition(0), wallJoint.GetPosition(1) });
        Assert.Equal("house", GameObject.Find("Название модели 2 (2)").GetComponent<Text>().text);
    }

    // Both loaders show their loaded-model indicator, which is hidden until a model is loaded.
    [Fact]
    public void LoadingShowsTheHiddenLoadedIndicator()
    {
        MainScreen();
        // A scene with no anchors saves a model named "empty" at scale 1.
        Run("set SaveInputField.Text.text empty", "set InputScaleValue.InputField.text 1", "call MainPanelController.SaveAnchorsToFile");
        Directory.CreateDirectory(Path.Combine(DataPath, "MassiveOfSavedModels3"));
        File.Copy(Path.Combine(DataPath, "MassiveOfSavedModels", "empty.gm"), Path.Combine(DataPath, "MassiveOfSavedModels3", "empty.gm"));
        // The first indicator is the one LoadStats shows and the second is the one
        // LoadAnchorsFromFile shows. Both are hidden here so the check at the end can only pass if
        // each load turned its indicator on.
        GameObject[] indicators = { GameObject.Find("Loaded Ckey 33333"), new GameObject("2 (3)") };
        foreach (GameObject indicator in indicators) indicator.SetActive(false);

        // The "2" suffix is the same name a listed thumbnail would carry for LoadStats.
        Select(new GameObject("empty.gm2"));
        Run("call MainPanelController.LoadStats");
        Select(new GameObject("empty.gm(Clone)"));
        Run("call MainPanelController.LoadAnchorsFromFile");
        Assert.Equal(new[] { true, true }, indicators.Select(i => i.activeSelf));
    }

    [Fact]
    public void PicturesAreListedAndTheSelectedOneDeleted()
    {
        Directory.CreateDirectory(Path.Combine(DataPath, "Gallery"));
        foreach (string name in new[] { "a.png", "b.png" })
            File.WriteAllBytes(Path.Combine(DataPath, "Gallery", name), new Texture2D(4, 2).EncodeToPNG());
        // After a delete, the rebuilt list is placed under this object.
        new GameObject("Selectable 4", typeof(RectTransform));
        new GameObject("ES", typeof(EventSystem));
        Run("open MainPanelController");
        // The gallery load expects a Delete button under ImageGallery.
        Child(GameObject.Find("ImageGallery"), "Delete", typeof(Button));
        Run("call MainPanelController.LoadGalleryFromDisk");
        Transform gallery = GameObject.Find("GallaryPanel").transform;
        // Each entry's first child is named after its file with "1" appended. The names are sorted
        // because directory order is not fixed.
        Assert.Equal(new[] { "a.png1", "b.png1" }, Enumerable.Range(0, gallery.childCount).Select(i => gallery.GetChild(i).GetChild(0).name).OrderBy(n => n));
        Assert.Equal(4, gallery.GetChild(0).GetComponent<RawImage>().texture.width);

        Select(gallery.GetComponentsInChildren<Transform>().Single(t => t.name == "a.png1").gameObject);
        // actionToButton deletes the selected picture's file and rebuilds the list from the
        // remaining files. The frame lets the old entries be destroyed.
        Run("call MainPanelController.actionToButton", "frames 1");
        Assert.Equal(new[] { "b.png" }, Directory.GetFiles(Path.Combine(DataPath, "Gallery")).Select(Path.GetFileName));
        Transform rebuilt = GameObject.Find("Selectable 4").transform;
        Assert.Equal("b.png1", rebuilt.GetChild(0).GetChild(0).name);
        Assert.Equal(1, rebuilt.childCount);
    }

    [Fact]
    public void RescaleMultipliesEveryUnderlayAcrossAndAlong()
    {
        Run("open MainPanelController", "set RescalePic.InputField.text 1.5");
        var underlays = new[] { new GameObject("GM_Image"), new GameObject("GM_Image") };
        underlays[0].transform.localScale = new Vector3(2f, 5f, 4f);
        // Each call multiplies x and z by 1.5 and sets y to 1, so two calls scale by 2.25.
        Run("call MainPanelController.RescaleFromInputScale", "call MainPanelController.RescaleFromInputScale");
        // For (2, 5, 4): 2 x 2.25 = 4.5, y becomes 1, and 4 x 2.25 = 9. The second underlay starts
        // at scale 1, which gives 2.25.
        Assert.Equal(new Vector3(4.5f, 1f, 9f), underlays[0].transform.localScale);
        Assert.Equal(new Vector3(2.25f, 1f, 2.25f), underlays[1].transform.localScale);
    }

    // Levels 3000, 0, 6000 and 9000 mm: each recalculation puts the ground plane at the second
    // level less the offset, in metres.
    [Fact]
    public void LevelRecalculationsPutTheGroundPlaneAtTheOffsetInMetres()
    {
        foreach (var (input, text) in new[] { ("FirstInput", "3000"), ("SecondInput", "0"), ("ThirdInput", "6000"), ("FourthInput", "9000"), ("OffsetInput", "150") })
            Run($"new {input} TMP_InputField", $"set {input}.TMP_InputField.text {text}");
        // The second level is 0 mm, and 0 - 450 mm gives -0.45 m.
        Run("open GridLevelSetup", "set OffsetInput.TMP_InputField.text 450", "call GridLevelSetup.RecalculateLevelOptions");
        Assert.Equal(-0.45f, GameObject.Find("PlaneGround").transform.position.y, 3);
        // UpdateLevelPlane reads the new offset, and 0 - 1000 mm gives -1 m.
        Run("set OffsetInput.TMP_InputField.text 1000", "call GridLevelSetup.UpdateLevelPlane");
        Assert.Equal(-1f, GameObject.Find("PlaneGround").transform.position.y, 3);
    }
}
