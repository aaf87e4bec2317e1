/*
 * Shows the running application version in a text field, then downloads a JSON version record in a
 * coroutine and, if its version is higher, asks the linked dialog to offer the update. The JSON is
 * parsed into VersionResponse, whose field names must match its keys, and IsNewVersionAvailable
 * compares the two dotted versions number by number.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using TMPro;

public class UpdateChecker : MonoBehaviour
{
    public UpdateDialog updateDialog;
    public TextMeshProUGUI ver;

    private string checkUpdateServerUrl = "https://github.com/MelvaVo/DMTSDownload/releases/latest/download/VersionInfo.json";

    void Start()
    {
        // Устанавливаем версию в текстовое поле
        ver.text = Application.version;

        // Проверяем обновления
        StartCoroutine(CheckForUpdates());
    }

    IEnumerator CheckForUpdates()
    {
        // Подключаемся к серверу для получения информации о последней версии
        UnityWebRequest request = UnityWebRequest.Get(checkUpdateServerUrl);
        yield return request.SendWebRequest();

        // On a failed request no dialog is shown, and the request is still disposed below.
        if (request.result == UnityWebRequest.Result.Success)
        {
            string jsonResponse = request.downloadHandler.text;
            VersionResponse response = JsonUtility.FromJson<VersionResponse>(jsonResponse);

            // Сравниваем версии
            if (IsNewVersionAvailable(response.version, Application.version))
            {
                // Предлагаем обновление, передавая информацию о новой версии
                updateDialog.ShowUpdateAvailable(response.version, response.url);
            }
        }

        request.Dispose();
    }

    bool IsNewVersionAvailable(string newVersion, string currentVersion)
    {
        // Every dot-separated part must be an integer or int.Parse throws, so "1.2.3" works but
        // "1.2-beta" does not.
        int[] newVersionParts = Array.ConvertAll(newVersion.Split('.'), int.Parse);
        int[] currentVersionParts = Array.ConvertAll(currentVersion.Split('.'), int.Parse);

        for (int i = 0; i < newVersionParts.Length; i++)
        {
            // Parts missing from the current version count as 0: new "1.2.1" against current "1.2"
            // compares 1 > 0 and returns true.
            int currentPart = i < currentVersionParts.Length ? currentVersionParts[i] : 0;
            if (newVersionParts[i] > currentPart)
            {
                return true;
            }
            else if (newVersionParts[i] < currentPart)
            {
                return false;
            }
        }
        // Equal versions, or new "1.2" against current "1.2.5", reach here and report no update.
        return false;
    }
}


[Serializable]
public class VersionResponse
{
    public string version;
    public string url;
}
