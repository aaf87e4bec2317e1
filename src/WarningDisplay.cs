/*
 * Shows two warning texts when the active scene holds fewer than four objects of either of two
 * name prefixes, in the language chosen by an index read from a saved file at Start. Both texts
 * are blanked five seconds after the latest refresh. RefreshWarningState restarts the timer and
 * writes the texts, while Update advances the timer and clears them once.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class WarningDisplay : MonoBehaviour
{
	private int idx;

	public GameObject Warning1;

	public GameObject Warning2;

	private float startTime;

    private bool isFinished;

    void Update()
    {
        if (!isFinished)
            startTime += Time.deltaTime;

        // Once more than five seconds have accumulated, both texts are emptied and isFinished
        // stops the timer until RefreshWarningState resets it.
        if (!isFinished && startTime > 5)
        {
            Warning1.GetComponent<Text>().text = string.Empty;
            Warning2.GetComponent<Text>().text = string.Empty;
            isFinished = true;
        }
    }

    public void RefreshWarningState()
	{
        startTime = 0;
        isFinished = false;

        List<GameObject> switchListError = new List<GameObject>();
		GameObject[] activeObjects = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject in activeObjects)
		{
			if (gameObject.name.StartsWith(Global.PrefixOf_MemberZ))
			{
				switchListError.Add(gameObject);
			}
		}
		// With three matches the warning is written, while with four or more Warning1 is left as
		// it was.
		if (switchListError.Count < 4)
		{
			// Only index 0 and 1 write a message, and any other value leaves the text untouched.
			if (idx == 0)
			{
				Warning1.GetComponent<Text>().text = Global.Error5_1;
			}
			if (idx == 1)
			{
				Warning1.GetComponent<Text>().text = Global.Error5_1_English;
			}
		}
		List<GameObject> switchListError2 = new List<GameObject>();
		activeObjects = Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject gameObject2 in activeObjects)
		{
			if (gameObject2.name.StartsWith(Global.PrefixOf_Item + Global.MainKeyword))
			{
				switchListError2.Add(gameObject2);
			}
		}
		if (switchListError2.Count < 4)
		{
            if (idx == 0)
            {
                Warning2.GetComponent<Text>().text = Global.Error5_2;
            }
            if (idx == 1)
            {
                Warning2.GetComponent<Text>().text = Global.Error5_2_English;
            }
        }
    }

	void Start()
	{
		int[] indexes = new int[1];
		FileStream fileStream = new FileStream(Application.persistentDataPath + Global.selectedLanguageSetting, FileMode.Open);
		var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		formatter.Binder = new LanguageSettingBinder();
		indexes = (int[])formatter.Deserialize(fileStream);
		fileStream.Close();
		idx = indexes[0];
	}

	private sealed class LanguageSettingBinder : System.Runtime.Serialization.SerializationBinder
	{
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			// Only int[] may be bound, so any other type name in the stream throws and aborts
			// Deserialize in Start.
			if (typeName == typeof(int[]).FullName)
			{
				return typeof(int[]);
			}
			throw new System.Runtime.Serialization.SerializationException(typeName);
		}
	}
}
