using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingSettingsTests : Scene
{
    static string TextOf(string name) => GameObject.Find(name).GetComponent<Text>().text;

    [Fact]
    public void SteppersOverwriteAndLoadRoundTripThroughTheSettingsFile()
    {
        // Opening the panel leaves exactly one file in DataPath, the one read back at the end.
        Run("new NumFloors Text", "set NumFloors.Text.text 3",
            "new Height Text", "set Height.Text.text 100",
            "new FloorH Text", "set FloorH.Text.text 30",
            "new Load1 Text", "set Load1.Text.text 10",
            "new Load2 Text", "set Load2.Text.text 20",
            "open BuildingSettings", "set slider.Slider.value 0.456");
        string file = Directory.GetFiles(DataPath).Single();

        Run("call BuildingSettings.BumpFloors", "call BuildingSettings.IncreaseHeight", "call BuildingSettings.ClampHeightTo100",
            "call BuildingSettings.ClampHeightTo100", "call BuildingSettings.DecreaseFloorH", "call BuildingSettings.BoostLoad2",
            "call BuildingSettings.DecreaseLoad1", "call BuildingSettings.OverwriteSettings");
        Assert.Equal(new[] { "4", "100", "20", "10", "30" }, new[] { TextOf("NumFloors"), TextOf("Height"), TextOf("FloorH"), TextOf("Load1"), TextOf("Load2") });

        // Fields and slider change after the save, so LoadSettings must bring back the saved 4 and
        // 30 and the stored slider.
        Run("set NumFloors.Text.text 9", "set Load2.Text.text 90", "set slider.Slider.value 1", "call BuildingSettings.LoadSettings");
        Assert.Equal("4", TextOf("NumFloors"));
        Assert.Equal("30", TextOf("Load2"));
        // The slider is stored as a whole percent: 0.456 saves as 45 and loads back as 0.45.
        Assert.Equal(0.45f, GameObject.Find("slider").GetComponent<Slider>().value, 3);
        // Six Int32s in order: floors, slider percent, height, floor height, load 1, load 2.
        using (var reader = new BinaryReader(File.OpenRead(file)))
            Assert.Equal(new[] { 4, 45, 100, 20, 10, 30 }, new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
    }
}
