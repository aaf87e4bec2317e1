/*
 * Drives the launcher scene's scripts through Scene's command runner: each test creates the
 * GameObjects a script looks up by name, opens the script, calls its handlers or feeds it keys,
 * frames and waits, then checks private fields, on-screen texts, lines the engine printed, files
 * under DataPath or ServerPath and the active scene. FieldOf and TmpText read state back by object
 * name, Printed captures engine output around a batch of commands, and FramesUntil steps frames
 * while web requests finish. Launcher runs before any script that reads the stored language, and
 * tests pick index 0 or 1 to choose which texts they expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Run, DataPath and ServerPath come from Scene; the commands in one Run call execute in the order
/// given.
/// </summary>
public class LauncherTests : Scene
{
    /// <summary>
    /// Finds the GameObject named exactly like the type, takes its component of that type and reads
    /// an instance field, public or private; a misspelled field makes GetField return null, so
    /// GetValue then throws.
    /// </summary>
    static object FieldOf(string type, string field)
    {
        Component c = GameObject.Find(type).GetComponent(type);
        return c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c);
    }
    /// <summary>
    /// GameObject.Find returns null when no active object has that name, so a missing label ends in
    /// a NullReferenceException rather than an empty string.
    /// </summary>
    static string TmpText(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    // What the engine prints while the lines run (OpenURL, Debug.Log).
    static List<string> Printed(params string[] lines)
    {
        var printed = new List<string>();
        // The current sink is kept so it can be put back afterwards.
        Action<string> console = EngineLoop.Output;
        EngineLoop.Output = printed.Add;
        // The finally restores the sink even when a command throws, so later tests don't keep
        // writing into this list.
        try { Run(lines); }
        finally { EngineLoop.Output = console; }
        return printed;
    }

    // The launcher's language dropdown with its two languages; LanguageSelector makes the file.
    static void Launcher(int language) =>
        Run("new Langvich Dropdown", "call Langvich.AddOptions Русский,English", "set Langvich.Dropdown.value " + language, "open LanguageSelector");

    // Frames until the condition holds (web requests make frames take real time), at most 15 s.
    static void FramesUntil(Func<bool> done)
    {
        // Each pass runs one frame; the loop stops as soon as done is true or after 900 frames and
        // never fails by itself, so the assertion after it is what catches a condition that was
        // not reached.
        for (int i = 0; i < 900 && !done(); i++) Run("frames 1");
    }

    [Theory]
    [InlineData("LanguageSelector", "languageIndex")]
    [InlineData("PanelController", "languageIndex")]
    [InlineData("DesignPanelController", "i")]
    [InlineData("DxfExporter", "lng")]
    [InlineData("PylonBuilder", "calculationMode")]
    [InlineData("PylonController", "language")]
    [InlineData("WallRebarGenerator", "SelectedMode")]
    [InlineData("WarningDisplay", "idx")]
    [InlineData("GpuWarningController", "iLanguage")]
    public void TheLanguageChosenOnTheLauncherReachesEveryScreenAfterARestart(string screen, string field)
    {
        // Language 0 is stored first, then the dropdown is switched to 1 and recorded before the
        // scene reloads.
        Launcher(0);
        Run("set Langvich.Dropdown.value 1", "call LanguageSelector.RecordLangVal", "load Launcher");
        // After the reload the dropdown is rebuilt without setting a value, so an index of 1 can
        // only come from what RecordLangVal stored; the screen is opened after LanguageSelector.
        Run("new Langvich Dropdown", "call Langvich.AddOptions Русский,English", "open LanguageSelector", "open " + screen);

        // The expected 1 is a boxed int, so the field must be an int holding 1; a field of another
        // numeric type would not compare equal.
        Assert.Equal(1, FieldOf(screen, field));
        // The dropdown itself is set back to 1, and text1 shows the text for that index.
        Assert.Equal(1, GameObject.Find("Langvich").GetComponent<Dropdown>().value);
        Assert.Equal("bsr", TmpText("text1"));
    }

    [Theory]
    [InlineData("OpenPrimaryLink", "bps")]
    [InlineData("telegramLoading", "bpu")]
    [InlineData("Instruction", "bpv")]
    [InlineData("HelpButton", "bqu")]
    [InlineData("OpenLinkSetOne", "brb")]
    [InlineData("OpenLinkSetTwo", "bre")]
    [InlineData("OpenLinkSetThree", "brh")]
    [InlineData("OpenLinkSetFour", "brk")]
    public void MainMenuLinksOpenTheAddressOfTheStoredLanguage(string handler, string url)
    {
        Launcher(1);
        // Exactly one OpenURL line must be printed, carrying the address for stored language 1.
        Assert.Equal(new[] { "OpenURL: " + url }, Printed("open MainMenuController", "call MainMenuController." + handler));
    }

    [Fact]
    public void DataFolderButtonsCreateEveryFolderTheyCheck()
    {
        Run("open MainMenuController", "call MainMenuController.EnsureDataFolders", "call MainMenuController.CreatFolders");

        // Each key is the name of a parameterless static method on BarKeys.StringTable; its
        // returned string is appended to persistentDataPath as is, with no separator added, and
        // the key doubles as the failure message so a missing folder names its key.
        var checkedFolders = new[] { "bpz", "bqb", "bqd", "bqf", "bqh", "bqj", "bql", "bqn", "bqp", "bqr",
            "brl", "brm", "kt", "brn", "bro", "db", "brp", "brq", "qd", "yy" };
        Assert.All(checkedFolders, key => Assert.True(Directory.Exists(Application.persistentDataPath
            + (string)typeof(BarKeys.StringTable).GetMethod(key).Invoke(null, null)), key));
    }

    [Theory]
    [InlineData("UpdateRateCounter", 5)]     // Start counted the first launch
    [InlineData("TrackRateLaunchCount", 6)]
    public void TheRatePanelShowsOnceAtTheSixthLaunch(string counter, int shownAt)
    {
        Run("open RatePromptController");
        // The panel is read through the controller's private RatePanel field.
        var panel = (GameObject)FieldOf("RatePromptController", "RatePanel");
        var shown = new List<bool>();
        for (int call = 1; call <= 9; call++)
        {
            // Hidden before every call, so each entry in shown reflects only that one call.
            panel.SetActive(false);
            Run("call RatePromptController." + counter);
            shown.Add(panel.activeSelf);
        }
        // The expected list is true only at position shownAt; for shownAt 6 that is five false,
        // one true, then three false.
        Assert.Equal(Enumerable.Range(1, 9).Select(call => call == shownAt), shown);
        // Closing through the store button prints one store URL and must also hide the panel.
        Assert.Equal(new[] { "OpenURL: bsc" }, Printed("call RatePromptController.HideRatePanelAndOpenStore"));
        Assert.False(panel.activeSelf);
    }

    [Theory]
    [InlineData("ExitToMainMenu", "bpl", "bpm", false)]
    [InlineData("RunEdotor", "bpo", "bpp", false)]
    [InlineData("RunEdotor", "bpo", "bpp", true)]
    [InlineData("ClearSaveAndLoadScene", "bpx", "bpy", false)]
    [InlineData("ClearSaveAndLoadLevel", "bqv", "bqw", false)]
    [InlineData("ClearSaveAndLoadIntro", "bqx", "bqy", false)]
    [InlineData("RunMenu", null, "bpn", false)]
    [InlineData("LoadGameScene", null, "bpw", false)]
    public void SceneButtonsRemoveTheSaveUnlessKeptThenLoadTheScene(string handler, string save, string scene, bool keep)
    {
        // The save file is written first so the test can see whether the handler removed it;
        // handlers with a null save only load a scene.
        if (save != null) File.WriteAllText(Path.Combine(DataPath, save), "model");
        // The SaveOptions toggle carries keep into the controller before the handler runs.
        Run("open MainMenuController", "set SaveOptions.Toggle.isOn " + keep, "call MainMenuController." + handler);

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // The file survives exactly when keep was true; RunEdotor is checked both ways.
        if (save != null) Assert.Equal(keep, File.Exists(Path.Combine(DataPath, save)));
    }

    [Fact]
    public void LicenceScreensStayLockedWhenTheServerRefuses()
    {
        // The licence server's list for LicenseManager2: it names no device.
        StandIn.Workbook.Write(Path.Combine(ServerPath, "cux"), ("Sheet1", new object[0, 0]));
        Launcher(0);
        // RunBIM starts locked, so any unlock would show up as interactable.
        Run("new RunBIM Button", "set RunBIM.Button.interactable false", "open LicenseManager");
        // Waits until no web request is in flight, so the texts read below are the ones set after
        // the request ended.
        FramesUntil(() => UnityEngine.Networking.UnityWebRequest.inFlight == 0);
        Assert.False(GameObject.Find("RunBIM").GetComponent<Button>().interactable);
        Assert.Equal("No AUTH server connection!", TmpText("StatusConnect"));
        Assert.NotEqual(Color.green, GameObject.Find("ButtonLic").GetComponent<Image>().color);

        Run("load Launcher");
        Launcher(0);
        Run("new RunBIM Button", "set RunBIM.Button.interactable false", "open LicenseManager2");
        FramesUntil(() => TmpText("StatusConnect") == "cvw");
        Assert.False(GameObject.Find("RunBIM").GetComponent<Button>().interactable);
        Assert.Equal("bsw", TmpText("Infotech"));
        // The refused check must leave no cuy file in DataPath.
        Assert.False(File.Exists(DataPath + "/cuy"));
        // Lets the remaining requests end, so none is still running when the test finishes.
        FramesUntil(() => UnityEngine.Networking.UnityWebRequest.inFlight == 0);
    }

    [Theory]
    [InlineData("ImportLicenseFile", "cvs")]
    [InlineData("ImportLicenseFileC", "cwm")]
    [InlineData("ImportLicenseFileD", "cwp")]
    public void ALicenceFilePlacedByHandGoesThroughTheSameCheck(string import, string file)
    {
        // This device's licence ran out; another device's is current.
        StandIn.Workbook.Write(Path.Combine(DataPath, file), ("Sheet1", new object[,]
        {
            { 1, "a", "b", DateTime.Today.AddDays(-400).ToString("yyyy-MM-dd"), 365, SystemInfo.deviceUniqueIdentifier },
            { 2, "c", "d", DateTime.Today.ToString("yyyy-MM-dd"), 365, "another-device" },
        }));
        Launcher(0);
        // Each import handler reads its own file name from DataPath, after LicenseManager2 is
        // open.
        Run("new RunBIM Button", "set RunBIM.Button.interactable false", "open LicenseManager2", "call LicenseManager2." + import);

        Assert.False(GameObject.Find("RunBIM").GetComponent<Button>().interactable);
        Assert.Equal("cwb", TmpText("InfoDate"));
        Assert.Equal("bsw", TmpText("Infotech"));
        Assert.Equal("cvw", TmpText("StatusConnect"));
        // The imported file is removed even though the check refused it.
        Assert.False(File.Exists(Path.Combine(DataPath, file)));
        FramesUntil(() => UnityEngine.Networking.UnityWebRequest.inFlight == 0);
    }

    [Theory]
    [InlineData("OpenSmartCityPanel", "SmartCityPanel")]
    [InlineData("OpenArrayPanel", "ArrayPanel")]
    [InlineData("OpenDeletePanel", "DeletePanel")]
    [InlineData("OpenWallPanel", "WallPanel")]
    [InlineData("OpenPipePanel", "PipePanel")]
    public void OnceTheServerHasRefusedEveryGatedHandlerReturns(string handler, string panel)
    {
        Launcher(0);
        Run("open PanelController");
        // The panel the handler would show, taken from PanelController's private field of that
        // name.
        var shown = (GameObject)FieldOf("PanelController", panel);
        // The first gated call asks the server (the gate starts open, as LicenseGate is written).
        Run("call PanelController." + handler);
        FramesUntil(() => !LicenseGate.IsLicensed());

        // Hidden again, so only the second call could reactivate it.
        shown.SetActive(false);
        Run("call PanelController." + handler);
        Assert.False(shown.activeSelf);
        Assert.False(LicenseGate.IsLicensed());
    }

    [Theory]
    [InlineData("1.1", true)]
    [InlineData("1.0.1", true)]
    [InlineData("2", true)]
    [InlineData("1.0", false)]
    [InlineData("0.9.9", false)]
    public void ANewerVersionOnTheServerOpensTheUpdateDialog(string version, bool newer)
    {
        // The cases fix the installed version between them: 1.0 and 0.9.9 must not open the
        // dialog, while anything past 1.0, including 1.0.1, must.
        File.WriteAllText(Path.Combine(ServerPath, "VersionInfo.json"), "{\"version\":\"" + version + "\",\"url\":\"Setup.exe\"}");
        Launcher(1);
        // Each button gets a TextMeshProUGUI child, giving the dialog a label under it to fill in.
        Run("new downloadButton Button", "new DownloadLabel TextMeshProUGUI", "set DownloadLabel.transform.parent downloadButton",
            "new cancelButton Button", "new CancelLabel TextMeshProUGUI", "set CancelLabel.transform.parent cancelButton",
            "open UpdateChecker");
        GameObject dialog = UnityEngine.Object.FindObjectOfType<UpdateDialog>().dialogPanel;
        // For an older or equal version the dialog never opens, so this runs all 900 frames.
        FramesUntil(() => dialog.activeSelf);
        Run("wait 0.5");

        Assert.Equal(newer, dialog.activeSelf);
        if (!newer) return;
        Assert.Equal("Available Update " + version, TmpText("versionText"));
        Assert.Equal("Download", TmpText("DownloadLabel"));
        Assert.Equal(new[] { "OpenURL: Setup.exe" }, Printed("click downloadButton"));
        Assert.False(dialog.activeSelf);
        // The dialog is shown again through updateDialog so the cancel button is checked on an
        // open dialog.
        Run("call updateDialog.ShowUpdateAvailable " + version + " Setup.exe", "click cancelButton");
        Assert.False(dialog.activeSelf);
    }

    [Fact]
    public void TheFirstQuitIsHeldUntilTheUsageIsPosted()
    {
        string log = Path.Combine(ServerPath, "telemetry.log");
        // Two clicks, a Space press and 3 s of session are recorded before the close request.
        Run("open AnalyticsManager", "call AnalyticsManager.OnButtonClick", "call AnalyticsManager.OnButtonClick",
            "key Space down", "wait 3");
        List<string> printed = Printed("close", "frames 1");
        // The close is held on its frame: no Application.Quit is printed yet.
        Assert.DoesNotContain("Application.Quit", printed);

        // Output from the next two seconds is added; the quit must appear in it once the usage has
        // been posted.
        printed.AddRange(Printed("wait 2"));
        FramesUntil(() => File.Exists(log));
        Assert.Contains("Application.Quit", printed);
        // Single requires exactly one posted record in the log, parsed as
        // AnalyticsManager.AnalyticsData.
        var data = JsonUtility.FromJson<AnalyticsManager.AnalyticsData>(File.ReadAllLines(log).Single());
        Assert.Equal(2, data.button_clicks);
        Assert.InRange(data.session_duration, 2, 3);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, data.user_id);
        Assert.Equal(SystemInfo.graphicsDeviceName, data.gpu_name);
        Assert.Equal(SystemInfo.operatingSystem, data.os);
    }

    [Fact]
    public void TheWelcomePanelShowsUntilClosedAndSwapsItsLanguage()
    {
        PlayerPrefs.Reload();
        Run("open WelcomeController");
        var panel = (GameObject)FieldOf("WelcomeController", "welcomePanel");
        // With no close recorded the panel starts shown.
        Assert.True(panel.activeSelf);
        // EngAgrement shows the English text, hides the Russian one and relabels the language
        // button.
        Run("call WelcomeController.EngAgrement");
        var texts = new[] { (GameObject)FieldOf("WelcomeController", "RusText"), (GameObject)FieldOf("WelcomeController", "EngText") };
        Assert.Equal(new[] { false, true }, texts.Select(t => t.activeSelf));
        Assert.Equal(" Agreement", TmpText("BtnLangvich"));
        Run("call WelcomeController.SwitchToRussianButton");
        Assert.Equal(new[] { true, false }, texts.Select(t => t.activeSelf));
        Assert.Equal(" Соглашение", TmpText("BtnLangvich"));

        // Closing hides the panel; after PlayerPrefs and the scene are reloaded a new controller
        // must start with it hidden, so the close has to be stored, not only applied.
        Run("call WelcomeController.OnCloseButtonPressed");
        Assert.False(panel.activeSelf);
        PlayerPrefs.Reload();
        Run("load Launcher", "open WelcomeController");
        Assert.False(((GameObject)FieldOf("WelcomeController", "welcomePanel")).activeSelf);
    }

    [Fact]
    public void SettingsAreSavedAtQuitAndRestoredAtTheNextStart()
    {
        // Both starts create the same controls, so the second finds objects with the same names
        // but default values.
        string[] controls = { "new Floors TMP_InputField", "new Span TMP_InputField", "new Units TMP_Dropdown", "call Units.AddOptions m,cm,mm" };
        Run(controls);
        // The controller's lists are filled by name and the values set before close triggers the
        // save.
        Run("open SaveLoadController", "set SaveLoadController.inputFields Floors,Span", "set SaveLoadController.dropdowns Units",
            "set Floors.TMP_InputField.text 12", "set Span.TMP_InputField.text 6.5", "set Units.TMP_Dropdown.value 2", "close");
        Assert.True(File.Exists(Path.Combine(DataPath, "Settings.json")));

        Run("load Launcher");
        Run(controls);
        // The next start: the scene holds the controller with its controls before its Start runs.
        var go = new GameObject("Settings");
        // AddComponent on an inactive GameObject defers Awake and OnEnable until activation, so
        // both lists are in place before the controller's start-up code sees them.
        go.SetActive(false);
        SaveLoadController settings = go.AddComponent<SaveLoadController>();
        settings.inputFields = new[] { "Floors", "Span" }.Select(n => GameObject.Find(n).GetComponent<TMP_InputField>()).ToArray();
        settings.dropdowns = new[] { GameObject.Find("Units").GetComponent<TMP_Dropdown>() };
        go.SetActive(true);
        // One frame lets Start run and load Settings.json back into the controls.
        Run("frames 1");

        Assert.Equal("12", GameObject.Find("Floors").GetComponent<TMP_InputField>().text);
        Assert.Equal("6.5", GameObject.Find("Span").GetComponent<TMP_InputField>().text);
        Assert.Equal(2, GameObject.Find("Units").GetComponent<TMP_Dropdown>().value);
    }

    [Fact]
    public void HardwareChecksAndPerformanceControlsRunOnTheStandIns()
    {
        // The stand-in's graphics device: not Direct3D 11, no video memory.
        Launcher(0);
        // One frame lets the controller run its checks and fill InfoText.
        Run("open GpuWarningController", "frames 1");
        var info = (GameObject)FieldOf("GpuWarningController", "InfoPanel");
        Assert.True(info.activeSelf);
        // Both warnings appear, in this order, joined by CRLF.
        Assert.Equal("Attention! Found violations in directX version. To start working, you need to reinstall the drivers version 11.\r\nAttention! You don't have enough video memory.",
            TmpText("InfoText"));
        // No active object named RunButton may remain.
        Assert.Null(GameObject.Find("RunButton"));
        Run("call GpuWarningController.CloseInfoPanel");
        Assert.False(info.activeSelf);

        // One iteration keeps the CPU tests short; the GPU test takes 30000.
        Run("open BenchmarkController", "set NumIter.TMP_InputField.text 1", "call BenchmarkController.TestCpuLoopFloat",
            "call BenchmarkController.TestMultiCPU", "set NumIter.TMP_InputField.text 30000", "call BenchmarkController.TestGPU");
        // Each timer text must parse as a non-negative integer.
        Assert.All(new[] { "TimerCPU", "TimerMultiCPU", "TimerGPU" }, t => Assert.True(int.Parse(TmpText(t)) >= 0));

        // While Space is held the limit follows MaxFPS.
        Run("new MaxFPS TMP_InputField", "set MaxFPS.TMP_InputField.text 120", "new MinFPS TMP_InputField", "set MinFPS.TMP_InputField.text 15",
            "open FrameRateLimiter", "key Space hold", "frames 2");
        Assert.Equal(120, Application.targetFrameRate);
        // After release and 31 s without input the limit falls to MinFPS.
        Run("key Space up", "wait 31");
        Assert.Equal(15, Application.targetFrameRate);
    }

    [Theory]
    [InlineData(3, 0, "Error5_1", "Error5_2")]
    [InlineData(4, 3, "", "Error5_2_English")]
    public void WarningDisplayWarnsWhileFewerThanFourMembersOfAKindStand(int members, int items, string warning1, string warning2)
    {
        // The English variant of warning2 selects language 1, the others language 0.
        Launcher(warning2.EndsWith("English") ? 1 : 0);
        // Three members is one short of four; four is enough to clear the first warning.
        for (int i = 0; i < members; i++) Run("new " + Global.PrefixOf_MemberZ + i);
        // Items carry the item prefix followed by MainKeyword and a counter.
        for (int i = 0; i < items; i++) Run("new " + Global.PrefixOf_Item + Global.MainKeyword + i);
        Run("open WarningDisplay", "call WarningDisplay.RefreshWarningState");
        Assert.Equal(new[] { warning1, warning2 }, new[] { "Warning1", "Warning2" }.Select(n => GameObject.Find(n).GetComponent<Text>().text));
        // Both texts are cleared once 5.1 s have passed.
        Run("wait 5.1");
        Assert.Equal(new[] { "", "" }, new[] { "Warning1", "Warning2" }.Select(n => GameObject.Find(n).GetComponent<Text>().text));
    }

    [Fact]
    public void TheMenuBackgroundPullsItsWallsForward()
    {
        // Two walls under ParentObj start at z = 8, 1 m apart in x.
        Run("new ParentObj", "new Wall1 MeshRenderer", "set Wall1.transform.position 0,0,8", "set Wall1.transform.parent ParentObj",
            "new Wall2 MeshRenderer", "set Wall2.transform.position 1,0,8", "set Wall2.transform.parent ParentObj",
            "open NewMainMenu", "wait 45");
        float[] z = { GameObject.Find("Wall1").transform.position.z, GameObject.Find("Wall2").transform.position.z };
        // Every 1.5 s a wall is picked at random, and pulled from z = 8 by 0.5 (RandomA = RandomB)
        // while it stands beyond 6.9.
        Assert.All(z, v => Assert.InRange(v, 6.9f - 0.5f, 6.9f));
        // The two material names are concatenated, so either wall may be the one holding
        // HighlightMaterial.
        Assert.Contains("HighlightMaterial", GameObject.Find("Wall1").GetComponent<Renderer>().material.name + GameObject.Find("Wall2").GetComponent<Renderer>().material.name);
    }

    [Fact]
    public void AnEmptyFrameRateFieldKeepsItsLimitWhileTheOtherIsRead()
    {
        Run("new MaxFPS TMP_InputField", "set MaxFPS.TMP_InputField.text 120", "new MinFPS TMP_InputField", "set MinFPS.TMP_InputField.text 15",
            "open FrameRateLimiter");
        // The max field is emptied directly on the component, outside Run.
        GameObject.Find("MaxFPS").GetComponent<TMP_InputField>().text = "";
        List<string> printed = Printed("set MinFPS.TMP_InputField.text 20", "wait 31");
        // Reading the empty field must not print an exception.
        Assert.DoesNotContain(printed, line => line.Contains("Exception"));
        // The min limit still follows its own field.
        Assert.Equal(20, Application.targetFrameRate);
        Run("key Space hold", "frames 1");
        // The max limit stays at the 120 read before its field was emptied.
        Assert.Equal(120, Application.targetFrameRate);
        Run("key Space up");
    }
}
