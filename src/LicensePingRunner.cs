using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public static partial class LicenseGate
{
    [Serializable]
    class LicenseResponse
    {
        public string status;
        public int    days;
    }

    static readonly Vector2 Url = new Vector2(30f, 180f);

    static bool _licensed = true;     // итоговый флаг
    static float _lastCheck = 0;
    static bool _busy = false;        // идёт проверка прямо сейчас?
    static int _limit = int.MaxValue;

    // быстро узнать, разрешён ли расчёт
    public static bool IsLicensed()
    {
        // Before _lastCheck, the cached result is returned with no request. _lastCheck starts at
        // 0, so the first call always starts a check.
        if (Time.realtimeSinceStartup < _lastCheck) return _licensed;

        if (_busy) return _licensed;

        // The check is asynchronous: until it finishes, this and later calls return the previous
        // _licensed, which starts true.
        LicensePingRunner.Instance.StartCoroutine(CheckCo()); // отдельный корутн-раннер
        return _licensed;
    }

    // The licence server that LicenseManager asks too.
    const string ApiUrl = "https://license-server.example/api/getapp";

    /// <summary>
    /// Asks the licence server for this device, as LicenseManager does: a JSON POST of the device
    /// ID, licensed only on status "OK". A refusal, an error, a reply that can't be read or no
    /// reply within Url.x seconds means unlicensed. The result holds for Url.y seconds.
    /// </summary>
    static IEnumerator CheckCo()
    {
        _busy = true;
        bool licensed = false;
        string json = $"{{\"sn\":\"{SystemInfo.deviceUniqueIdentifier}\"}}";
        using (UnityWebRequest www = UnityWebRequest.PostWwwForm(ApiUrl, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            float giveUp = Time.realtimeSinceStartup + Url.x;
            www.SendWebRequest();
            while (!www.isDone && Time.realtimeSinceStartup < giveUp)
            {
                yield return null;
            }

            // Testing isDone treats a request cut off by the timeout as unlicensed.
            if (www.isDone && www.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    LicenseResponse response = JsonUtility.FromJson<LicenseResponse>(www.downloadHandler.text);
                    licensed = response != null && response.status == "OK";
                }
                catch (Exception)
                {
                    // Not a licence answer: stays unlicensed.
                }
            }
        }

        _licensed = licensed;
        // With Url = (30, 180), a check ending at t = 100 s means no new check before t = 280 s,
        // failures included.
        _lastCheck = Time.realtimeSinceStartup + Url.y;
        _busy = false;
    }
}

/// <summary>Небольшой «синглтон» MonoBehaviour, чтобы запускать корутину даже из static-метода.</summary>
internal sealed class LicensePingRunner : MonoBehaviour
{
    static LicensePingRunner _inst;
    internal static LicensePingRunner Instance
    {
        get
        {
            // Unity's bool test is also false for a destroyed runner, so one is recreated.
            if (_inst) return _inst;
            var go = new GameObject(BarKeys.StringTable.etq());
            // Keeps the runner, and any running check, alive across scene loads.
            DontDestroyOnLoad(go);
            return _inst = go.AddComponent<LicensePingRunner>();
        }
    }
}
