/*
 * Keeps six building parameters as integer text on UI labels plus one slider, changes them through
 * step buttons, and stores them as six 32-bit integers in a file under the persistent data path.
 * Start calls SaveSettings, which writes only when that file is missing, so the first run creates
 * it. LoadSettings copies the file back to the UI, and OverwriteSettings replaces the stored
 * values. Each step method reads label text with int.Parse, which throws on non-integer text,
 * changes the number and writes it back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class BuildingSettings : MonoBehaviour
{
    public GameObject NumFloors;
    public GameObject Height;
    public GameObject FloorH;
    public GameObject Load1;
    public GameObject Load2;
    public Slider slider;


    /// <summary>
    /// Reads the six integers in the same order SaveSettings writes them. A file shorter than 24
    /// bytes makes ReadInt32 throw EndOfStreamException.
    /// </summary>
    public void LoadSettings()
    {
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.ms()))
        {
            int[] inputArray = new int[6];
            FileStream fs = new FileStream(Application.persistentDataPath + BarKeys.StringTable.ms(), FileMode.Open);
            BinaryReader reader = new BinaryReader(fs);
            for (int i = 0; i < inputArray.Length; i++)
            {
                inputArray[i] = reader.ReadInt32();
            }
            reader.Close();
            NumFloors.GetComponent<Text>().text = inputArray[0].ToString();
            // The slider is stored as its value times 100 and truncated, so a saved 45 loads back
            // as 0.45.
            slider.value = inputArray[1] / 100f;
            Height.GetComponent<Text>().text = inputArray[2].ToString();
            FloorH.GetComponent<Text>().text = inputArray[3].ToString();
            Load1.GetComponent<Text>().text = inputArray[4].ToString();
            Load2.GetComponent<Text>().text = inputArray[5].ToString();
        }
        
    }
    /// <summary>
    /// Adds 10 with no upper limit. DecreaseLoad1 steps the value back down, stopping at 10.
    /// </summary>
    public void IncreaseLoad1()
    {
        int Load1Value = int.Parse(Load1.GetComponent<Text>().text);
        Load1Value += 10;
        Load1.GetComponent<Text>().text = Load1Value.ToString();
    }
    
    public void IncreaseHeight()
    {
        int HeightValue = int.Parse(Height.GetComponent<Text>().text);
        HeightValue += 100;
        Height.GetComponent<Text>().text = HeightValue.ToString();
    }
    public void DecreaseLoad2()
    {
        int Load2Value = int.Parse(Load2.GetComponent<Text>().text);
        // At exactly 10 the value is written back unchanged, and only values above 10 drop by 10.
        // For example, 30 becomes 20, and values below 10 are left as they are.
        if (Load2Value == 10)
        {
            Load2Value = 10;
            Load2.GetComponent<Text>().text = Load2Value.ToString();
        }
        if (Load2Value > 10)
        {
            Load2Value -= 10;
            Load2.GetComponent<Text>().text = Load2Value.ToString();
        }
    }
    /// <summary>
    /// The FileMode.Create branch runs only when the file is missing, so this never replaces saved
    /// values; OverwriteSettings does that.
    /// </summary>
    public void SaveSettings()
    {
        if (!File.Exists(Application.persistentDataPath + BarKeys.StringTable.ms()))
        {
            FileStream fileStream = new FileStream(Application.persistentDataPath + BarKeys.StringTable.ms(), FileMode.Create);
            int[] outputArray = new int[6];
            int numFloors = int.Parse(NumFloors.GetComponent<Text>().text);
            int height = int.Parse(Height.GetComponent<Text>().text);
            int floorH = int.Parse(FloorH.GetComponent<Text>().text);
            int load1 = int.Parse(Load1.GetComponent<Text>().text);
            int load2 = int.Parse(Load2.GetComponent<Text>().text);

            outputArray[0] = numFloors;
            // For example, a slider value of 0.457 gives 45.7, which is truncated to 45, so only
            // two decimal places survive a save and load.
            outputArray[1] = (int)(slider.value * 100);
            outputArray[2] = height;
            outputArray[3] = floorH;
            outputArray[4] = load1;
            outputArray[5] = load2;
            BinaryWriter writer = new BinaryWriter(fileStream);
            foreach (int value in outputArray)
            {
                writer.Write(value);
            }
            writer.Close();
        }
        
    }
    public void DecreaseLoad1()
    {
        int Load1Value = int.Parse(Load1.GetComponent<Text>().text);
        if (Load1Value == 10)
        {
            Load1Value = 10;
            Load1.GetComponent<Text>().text = Load1Value.ToString();
        }
        if (Load1Value > 10)
        {
            Load1Value -= 10;
            Load1.GetComponent<Text>().text = Load1Value.ToString();
        }
    }
    /// <summary>
    /// Opens the existing file without truncating it and writes the same 24 bytes from its start,
    /// replacing the stored values. Nothing happens if the file does not exist.
    /// </summary>
    public void OverwriteSettings()
    {
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.ms()))
        {
            FileStream fileStream = new FileStream(Application.persistentDataPath + BarKeys.StringTable.ms(), FileMode.Open);
            int[] outputArray = new int[6];
            int numFloors = int.Parse(NumFloors.GetComponent<Text>().text);
            int height = int.Parse(Height.GetComponent<Text>().text);
            int floorH = int.Parse(FloorH.GetComponent<Text>().text);
            int load1 = int.Parse(Load1.GetComponent<Text>().text);
            int load2 = int.Parse(Load2.GetComponent<Text>().text);

            outputArray[0] = numFloors;
            outputArray[1] = (int)(slider.value * 100);
            outputArray[2] = height;
            outputArray[3] = floorH;
            outputArray[4] = load1;
            outputArray[5] = load2;
            BinaryWriter writer = new BinaryWriter(fileStream);
            foreach (int value in outputArray)
            {
                writer.Write(value);
            }
            writer.Close();
        }
        
    }
    public void BumpFloors()
    {
        int numFloors = int.Parse(NumFloors.GetComponent<Text>().text);
        numFloors++;
        NumFloors.GetComponent<Text>().text = numFloors.ToString();
    }
    public void DecreaseFloorH()
    {
        int FloorHValue = int.Parse(FloorH.GetComponent<Text>().text);
        if (FloorHValue == 10)
        {
            FloorHValue = 10;
            FloorH.GetComponent<Text>().text = FloorHValue.ToString();
        }
        if (FloorHValue > 10)
        {
            FloorHValue -= 10;
            FloorH.GetComponent<Text>().text = FloorHValue.ToString();
        }
    }
    /// <summary>
    /// Lowers the floor count by one when it is above 1. A count of 1 or less is left unchanged.
    /// </summary>
    public void ClampFloors()
    {
        int numFloors = int.Parse(NumFloors.GetComponent<Text>().text);
        if (numFloors == 1)
        {
            numFloors = 1;
            NumFloors.GetComponent<Text>().text = numFloors.ToString();
        }
        if (numFloors > 1)
        {
            numFloors--;
            NumFloors.GetComponent<Text>().text = numFloors.ToString();
        }
    }
    /// <summary>
    /// Lowers height by 100 only while it is above 100. For example, 250 becomes 150, and the next
    /// call gives 50, which further calls leave as is.
    /// </summary>
    public void ClampHeightTo100()
    {
        int HeightValue = int.Parse(Height.GetComponent<Text>().text);
        if (HeightValue == 100)
        {
            HeightValue = 100;
            Height.GetComponent<Text>().text = HeightValue.ToString();
        }
        if (HeightValue > 100)
        {
            HeightValue -= 100;
            Height.GetComponent<Text>().text = HeightValue.ToString();
        }
    }
    public void BoostLoad2()
    {
        int Load2Value = int.Parse(Load2.GetComponent<Text>().text);
        Load2Value += 10;
        Load2.GetComponent<Text>().text = Load2Value.ToString();
    }
    // Start is called before the first frame update
    void Start()
    {
       // Runs before any user input, so on the first launch the labels' initial text becomes the
       // stored settings. Later launches leave the existing file untouched.
       SaveSettings();
    }
    public void BoostFloorH()
    {
        int FloorHValue = int.Parse(FloorH.GetComponent<Text>().text);
        FloorHValue += 10;
        FloorH.GetComponent<Text>().text = FloorHValue.ToString();
    }
}
