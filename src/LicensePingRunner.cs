using System;
using UnityEngine;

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
        if (Time.realtimeSinceStartup < _lastCheck) return _licensed;

        if (_busy) return _licensed;

        LicensePingRunner.Instance.StartCoroutine(CheckCo()); // отдельный корутн-раннер
        return _licensed;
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
            if (_inst) return _inst;
            var go = new GameObject(BarKeys.StringTable.etq());
            DontDestroyOnLoad(go);
            return _inst = go.AddComponent<LicensePingRunner>();
        }
    }
}
