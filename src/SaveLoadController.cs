using System.Collections.Generic;
using System.IO;

using UnityEngine;
using TMPro;

/// <summary>
/// Entries are matched to controls by array position only, so reordering inputFields or dropdowns
/// in the Inspector restores values into the wrong controls.
/// </summary>
[System.Serializable]
public class UIData
{
    public List<string> inputFieldTexts = new List<string>();
    public List<int> dropdownValues = new List<int>();
}

public class SaveLoadController : MonoBehaviour
{
    public TMP_InputField[] inputFields;
    public TMP_Dropdown[] dropdowns;

    private string savePath;

    void Start()
    {
        // Путь для сохранения настроек
        savePath = Path.Combine(Application.persistentDataPath, "Settings.json");
        // savePath is set here, so LoadUI and every save method depend on Start having run first.
        LoadUI(); // Вызываем метод загрузки при запуске игры
    }

    public void SaveInputState()
    {
        UIData data = new UIData();

        // Сохраняем текст из TMP_InputField
        foreach (var inputField in inputFields)
        {
            data.inputFieldTexts.Add(inputField.text);
        }

        // Сохраняем текущее значение TMP_Dropdown
        foreach (var dropdown in dropdowns)
        {
            data.dropdownValues.Add(dropdown.value);
        }

        // Сериализация и запись в файл
        string json = JsonUtility.ToJson(data, true);
        // The whole file is replaced on each save.
        File.WriteAllText(savePath, json);
    }

    public void SaveUI()
    {
        UIData data = new UIData();

        // Сохраняем текст из TMP_InputField
        foreach (var inputField in inputFields)
        {
            data.inputFieldTexts.Add(inputField.text);
        }

        // Сохраняем текущее значение TMP_Dropdown
        foreach (var dropdown in dropdowns)
        {
            data.dropdownValues.Add(dropdown.value);
        }

        // Сериализация и запись в файл
        string json = JsonUtility.ToJson(data, true);
        File.WriteAllText(savePath, json);
    }

    void LoadUI()
    {
        // On first run there is no file and all controls keep their Inspector defaults.
        if (File.Exists(savePath))
        {
            string json = File.ReadAllText(savePath);
            UIData data = JsonUtility.FromJson<UIData>(json);

            // Заполнение TMP_InputField значений из файла
            for (int i = 0; i < inputFields.Length; i++)
            {
                // A save with fewer entries than there are fields leaves the extra fields at their
                // current values instead of throwing.
                if (i < data.inputFieldTexts.Count)
                    inputFields[i].text = data.inputFieldTexts[i];
            }

            // Заполнение TMP_Dropdown значений из файла
            for (int j = 0; j < dropdowns.Length; j++)
            {
                if (j < data.dropdownValues.Count)
                    dropdowns[j].value = data.dropdownValues[j];
            }
        }
    }
    /// <summary>
    /// The state written here is read back by LoadUI on the next start.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveUI();
    }
    public void SaveInputValues()
    {
        UIData data = new UIData();

        // Сохраняем текст из TMP_InputField
        foreach (var inputField in inputFields)
        {
            data.inputFieldTexts.Add(inputField.text);
        }

        // Сохраняем текущее значение TMP_Dropdown
        foreach (var dropdown in dropdowns)
        {
            data.dropdownValues.Add(dropdown.value);
        }

        // Сериализация и запись в файл
        string json = JsonUtility.ToJson(data, true);
        File.WriteAllText(savePath, json);
    }

}
