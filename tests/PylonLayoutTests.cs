using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BarKeys;
using UnityEngine;
using Xunit;

public class PylonLayoutTests : Scene
{
    // A 6 x 4 m slab at level 3 m, 200 mm thick, with its record; an architectural wall (3 m high,
    // 200 mm thick) along each edge; the FE form of FemNetController with weights as a download
    // leaves them (a net whose outputs are all zero), and the generator's form.
    static void Model(string folder)
    {
        Run("open LanguageSelector", "open ModelManager",
            "new p1", "set p1.transform.position 0,3,0", "new p2", "set p2.transform.position 6,3,0",
            "new p3", "set p3.transform.position 6,3,4", "new p4", "set p4.transform.position 0,3,4",
            "call ModelManager.CreateFloorPolygonFromObjects p1,p2,p3,p4 0.2 pm__________nj77",
            "new pm__________nj77;3000;200;0;0;6000;0;6000;4000;0;4000;",
            "set pm__________nj77;3000;200;0;0;6000;0;6000;4000;0;4000;.transform.parent pm__________nj77");
        foreach (var (name, position, length, yaw) in new[] { ("a", "3,1.5,0", 6, 0), ("b", "3,1.5,4", 6, 0), ("c", "0,1.5,2", 4, 90), ("d", "6,1.5,2", 4, 90) })
            Run($"new {StringTable.dzq()}nj{name} BoxCollider", $"set {StringTable.dzq()}nj{name}.transform.localScale {length},3,0.2",
                $"set {StringTable.dzq()}nj{name}.transform.position {position}", $"set {StringTable.dzq()}nj{name}.transform.eulerAngles 0,{yaw},0");

        Run("open FemNetController",
            "set Nvremen.text 0", "set Npost.text 0", "call Kvremen.AddOptions 1", "call Kpost.AddOptions 1",
            "set NumEtagey.text 10", "call FEMsize.AddOptions 500", "call SliderIndex.AddOptions 10", "call resCSM.AddOptions 20",
            "set WindPresure.text 0.5", "set YngModules.text 30", "set WindResist.text 1.4", "set WindBoxSlider.value 1",
            "call Diagramma.AddOptions 0,1,2,3,4,5,6,7,8");
        FemNetController fem = UnityEngine.Object.FindObjectOfType<FemNetController>();
        fem.weights1 = fem.weights1Mx = fem.weights1My = new double[17, 2];
        fem.weights2 = fem.weights2Mx = fem.weights2My = new double[2, 2];
        fem.weights3 = fem.weights3Mx = fem.weights3My = new double[2, 2];
        fem.weights4 = fem.weights4Mx = fem.weights4My = new double[2, 21];
        fem.progressBar.color = Color.green;

        Run("new ButtonLoad Button", "new ButtonLoadLabel TextMeshProUGUI", "set ButtonLoadLabel.transform.parent ButtonLoad",
            "open PylonController",
            "set PilonProlet.maxValue 10", "set PilonProlet.value 3", "set Tolerance.maxValue 100", "set Tolerance.value 10",
            "set StepGen.maxValue 10", "set StepGen.value 1", "set PilonA.text 200", "set PilonB.text 600", "set NumIteration.text 1",
            "set FilePath.text " + folder, "set FileName.text v");
    }

    static List<GameObject> Pylons() =>
        UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith(StringTable.pz()) && !g.name.Contains(";")).ToList();

    [Fact]
    public void GeneratorPlacesPylonsOnTheWallsAnalysesThePassAndSavesIt()
    {
        string folder = Path.Combine(DataPath, "Saves");
        Directory.CreateDirectory(folder);
        // Variants without a result, and another run's variant.
        foreach (string old in new[] { "NaN", "0", "5" }) File.WriteAllText(Path.Combine(folder, old + StringTable.dyv() + (old == "5" ? "w" : "v")), "");
        Model(folder);
        Run("call PylonController.Generator", "frames 2");

        // The pass: a pylon at each corner, slid along its wall to lie within it, the rest at least
        // 3 x 0.9 = 2.7 m apart, each with its record.
        List<GameObject> pylons = Pylons();
        Vector2[] points = pylons.Select(p => new Vector2(p.transform.position.x, p.transform.position.z)).ToArray();
        foreach (Vector2 corner in new[] { new Vector2(0.3f, 0), new Vector2(5.7f, 0), new Vector2(5.7f, 4), new Vector2(0.3f, 4) })
            Assert.Contains(points, p => Vector2.Distance(p, corner) < 0.01f);
        Assert.All(points, p => Assert.All(points.Where(q => q != p), q => Assert.True(Vector2.Distance(p, q) >= 2.69f)));
        Assert.All(pylons, p => Assert.Equal(LayerMask.NameToLayer(StringTable.dxk()), p.layer));

        var clock = Stopwatch.StartNew();
        while (!ButtonLoad().interactable && clock.Elapsed.TotalSeconds < 30) Run("frames 5");
        Assert.True(ButtonLoad().interactable);

        // The analysis gave the pass its total, the name of its save; the variants without a result
        // are gone, another run's stays.
        float summary = UnityEngine.Object.FindObjectOfType<FemNetController>().Summary;
        Assert.True(summary > 0);
        string saved = summary + StringTable.dyv() + "v";
        Assert.Equal(new[] { "5" + StringTable.dyv() + "w", saved }.OrderBy(f => f), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
        List<List<string>> parts;
        using (FileStream file = File.OpenRead(Path.Combine(folder, saved)))
            parts = (List<List<string>>)new BinaryFormatter().Deserialize(file);
        Assert.Equal("pm__________nj77;3000;200;0;0;6000;0;6000;4000;0;4000;", parts[0].Single());
        Assert.Equal(pylons.Count, parts[2].Count);
        // Each pylon's record carries the column load the analysis wrote into it.
        Assert.All(parts[2], r => Assert.True(double.Parse(r.Split(';')[13]) < 0 && r.Split(';')[13] != "-370"));

        // The pass's pylons are removed; the start button comes back.
        Assert.Empty(Pylons());
        Assert.Equal("fqu", GameObject.Find("ButtonLoadLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.EndsWith("fqt", GameObject.Find("timer").GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    static UnityEngine.UI.Button ButtonLoad() => GameObject.Find("ButtonLoad").GetComponent<UnityEngine.UI.Button>();
}
