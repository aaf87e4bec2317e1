/*
 * Runs a license check screen: on start it fills the serial field with the device's unique
 * identifier and runs one coroutine that first probes the server with a plain request and shows
 * the result, then posts the identifier as JSON. Only an "OK" status in the parsed reply turns the
 * license button green, shows the remaining days and enables the run button; any other outcome
 * leaves them unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

public class LicenseManager : MonoBehaviour
{
    public string apiUrl = "https://license-server.example/api/getapp";  // URL твоего сервера
    string serial;
    string status;
    public GameObject StatusConnect;
    public GameObject InfoDate;
    public Dropdown Langvich;
    public TMP_InputField serialIDUI;
    public GameObject ButtonLic;
    public GameObject RunBIM;
    public GameObject TextButton;
    /// <summary>
    /// Each message list holds one string per language and is indexed by the dropdown's value, so
    /// that value must be 0 or 1 for these lookups to work.
    /// </summary>
    List<string> stDo = new List<string>() { "Checking for a active connection to server...", "გთხოვთ დაელოდოთ... სერვერთან კავშირის შემოწმება..." };
    List<string> stNet = new List<string> { "No AUTH server connection!", "კავშირი სერვერთან დამყარებულია!" };
    List<string> stSug = new List<string> { "Insert your SN here...", "შეიყვანეთ სერიული ნომერი..." };
    List<string> stYesDays = new List<string> { " Days", " დღე;" };
    List<string> stBut = new List<string>() { "Reload", "გადამოწმება" };
    void Start()
    {
        TextButton.gameObject.GetComponent<TextMeshProUGUI>().text = stBut[Langvich.value];
        serialIDUI.text = SystemInfo.deviceUniqueIdentifier;
        StartCoroutine(CheckLicenseState());
    }
    IEnumerator CheckLicenseState()
    {
        
        StatusConnect.gameObject.GetComponent<TextMeshProUGUI>().text = stDo[Langvich.value] + "\nServer-02";
        serial = SystemInfo.deviceUniqueIdentifier;

        // Yielding on each nested coroutine makes the POST start only after the connection probe
        // has finished.
        yield return StartCoroutine(CheckServerConnection());
        yield return StartCoroutine(LoadVSpecConfig(serial));
    }
    IEnumerator CheckServerConnection()
    {
        using (UnityWebRequest www = new UnityWebRequest(apiUrl))
        {
            yield return www.SendWebRequest();
            // Connection and protocol errors keep the waiting message on screen; any other result
            // replaces it with the stNet text.
            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                StatusConnect.gameObject.GetComponent<TextMeshProUGUI>().text = stDo[Langvich.value] + "\nServer-02";
            }
            else
            {
                StatusConnect.gameObject.GetComponent<TextMeshProUGUI>().text = stNet[Langvich.value];
            }
        }
    }
    IEnumerator LoadVSpecConfig(string serial)
    {
        // The doubled braces in the interpolated string produce literal braces, giving a one-field
        // JSON object under the key sn.
        string json = $" {{\"sn\":\"{serial} \"}}";
        // The raw upload handler and header set below replace the body and content type that
        // PostWwwForm would send, so only its POST method is kept.
        using (UnityWebRequest www = UnityWebRequest.PostWwwForm(apiUrl, "POST"))
        {
            byte[] jsonToSend = System.Text.Encoding.UTF8.GetBytes(json);
            www.uploadHandler = new UploadHandlerRaw(jsonToSend);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // JsonUtility fills only the public status and days fields; keys missing from the
                // reply leave them null and 0.
                LicenseResponse response = JsonUtility.FromJson<LicenseResponse>(www.downloadHandler.text);
                if (response.status == "OK")
                {
                    ButtonLic.gameObject.GetComponent<Image>().color = Color.green;
                    InfoDate.gameObject.GetComponent<TextMeshProUGUI>().text = response.days.ToString() + stYesDays[Langvich.value];
                    RunBIM.gameObject.GetComponent<Button>().interactable = true;
                }
            }
        }
    }
}
/// <summary>
/// Marked serializable with public fields so JsonUtility can map the reply's status and days keys
/// onto it.
/// </summary>
[System.Serializable]
public class LicenseResponse
{
    public string status;
    public int days;
}
