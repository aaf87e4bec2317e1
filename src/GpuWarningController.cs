using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using System.IO;
using System.Text.RegularExpressions;


public class GpuWarningController : MonoBehaviour
{
    const int MinGPU = 3900;
#if !UNITY_EDITOR
    int iLanguage;
#endif
    public TextMeshProUGUI InfoText;
    public GameObject InfoPanel;
    public GameObject RunButton;

    void CheckDirectX()
    {
        if (SystemInfo.graphicsDeviceType != UnityEngine.Rendering.GraphicsDeviceType.Direct3D11)
        {
            Debug.LogWarning("UNITY WARNING! Selected III directX version");
            InfoPanel.SetActive(true);
#if !UNITY_EDITOR
            if (iLanguage == 0)
                InfoText.text = "Attention! Found violations in directX version. To start working, you need to reinstall the drivers version 11.";
            if (iLanguage == 1)
                InfoText.text = "वियसA आनुभविक! DirectX अंग्रेजी इचेरी बीच उलसस्ंघना जा गेलु. AR हौर folio नाय डिविसे, अंदई इतिहासीके इंतखाब तेकरु 11.";
#endif
        }
        else
        {
            string directXVersion = SystemInfo.graphicsDeviceVersion;

            Match directXRegex = Regex.Match(directXVersion, @"(\d+)");
            if (directXRegex.Success)
            {
                Debug.Log("Successful: directX version: " + directXRegex.Value);
            }
            else
            {
                Debug.Log("Line's NOT direct! Value: " + directXVersion);
            }
        }
    }
    void CheckServerVersion()
    {
        int FS = SystemInfo.graphicsMemorySize;

        if (FS < MinGPU)
        {
            Debug.LogWarning(string.Format("Video memory size ubder required {0}  (required {1})", FS, MinGPU));
            InfoPanel.SetActive(true);
#if !UNITY_EDITOR
            if (iLanguage == 0)
                InfoText.text = InfoText.text + "\r\nAttention! You don't have enough video memory.";
            if (iLanguage == 1)
                InfoText.text = InfoText.text + " \r\nवियसA आनुभविक! गेम ग्राफिक्स लौ किश्मती कम्तर 4GB.";
#endif
            Destroy(RunButton);
        }
        else
        {
            Debug.Log(string.Format("Video memory size OK. {0}", FS));
        }
    }
    void Start()
    {
        int[] BitsLanguage = new int[1];
        BinaryFormatter BFormatter = new BinaryFormatter();
        BFormatter.Binder = new LanguageFileBinder();
        FileStream FileStream = new FileStream(Application.persistentDataPath + "/language.fir", FileMode.Open);
        BitsLanguage = (int[])BFormatter.Deserialize(FileStream);
        FileStream.Close();

#if !UNITY_EDITOR
        iLanguage = BitsLanguage[0];
#endif

        CheckDirectX();
        CheckGPU();
        CheckServerVersion();
    }
    public void HideInfoPanelA()
    {
        InfoPanel.SetActive(false);
    }
    public void HideInfoPanelB()
    {
        InfoPanel.SetActive(false);
    }
    void CheckGPU()
    {
        string gpuNameLower = SystemInfo.graphicsDeviceName.ToLower();

        if (gpuNameLower.Contains("5600") || gpuNameLower.Contains("x-force") && gpuNameLower.Contains("series"))
        {
            Debug.LogWarning("AMD WARNING " + SystemInfo.graphicsDeviceName);
            InfoPanel.SetActive(true);
#if !UNITY_EDITOR
            if (iLanguage == 0)
                InfoText.text = InfoText.text + "\r\nAttention! Found violations in GPU drivers. To start working, you need to reinstall the drivers.";
            if (iLanguage == 1)
                InfoText.text = InfoText.text + " \r\nवियसA आनुभविक! GPU डिवासव बीच उलस्ंघना पाय गेलु. हाद चलानाविअन्न विझङ्ग्वा, अंदई लू एलू स्टेल बूका.";
#endif
            Destroy(RunButton);
        }
        else
        {
            Debug.Log("AMD SUCCESS " + SystemInfo.graphicsDeviceName);
        }
    }
    public void HideInfoPanelC()
    {
        InfoPanel.SetActive(false);
    }
    public void HideInfoPanelD()
    {
        InfoPanel.SetActive(false);
    }
    public void CloseInfoPanel()
    {
        InfoPanel.SetActive(false);
    }
}

sealed class LanguageFileBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(int[]).FullName)
            return typeof(int[]);
        throw new SerializationException("Unexpected type in language file: " + typeName);
    }
}
