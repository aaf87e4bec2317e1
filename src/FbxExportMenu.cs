/*
 * Exports active scene objects whose names begin with a prefix from the string table, writing one
 * file per object into a subfolder of the persistent data path, and opens folders under the data
 * path with Process.Start. The three export methods run the same loop. They gather active objects
 * ordered by instance ID, test each name, build a timestamped path, make sure its folder exists,
 * and pass the object and path to FbxExporter.cdq. They differ only in which string table entries
 * they use for the prefix, date format, folder and extension.
 */
using System;
using System.IO;
using UnityEngine;

public class FbxExportMenu : MonoBehaviour
{
	public void OpenDataFolder()
	{
		// The suffix is joined by plain concatenation, so any path separator has to come from the
		// table entry itself; the combined string goes straight to Process.Start.
		System.Diagnostics.Process.Start(Application.dataPath + BarKeys.StringTable.duy());
	}

	public void IfcExport()
	{
		System.Diagnostics.Process.Start(Application.dataPath + BarKeys.StringTable.duz());
	}

	public static void ExportFBXGameObjects()// 写入指定文件夹下
	{
		//找到需要导出的物体
		GameObject[] allGameObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject obj in allGameObjects)
		{
			//根据名字判断物体是否要导出
			string theDate = DateTime.Now.ToString(BarKeys.StringTable.nj());
			if (obj.name.StartsWith(BarKeys.StringTable.dva()))
			{

				string exportpath = Path.Combine(Application.persistentDataPath, BarKeys.StringTable.cos());

				exportpath = Path.Combine(exportpath, theDate + "_" + obj.GetInstanceID() + BarKeys.StringTable.dvb());
				//指定文件夹不存在则创建
				if (!Directory.Exists(Path.GetDirectoryName(exportpath)))
				{
					// CreateDirectory builds every missing folder in the chain, so an empty
					// persistent data path works on the first export.
					Directory.CreateDirectory(Path.GetDirectoryName(exportpath));
				}
				//启用fbx导出组件
				FbxExporter.cdq(obj, exportpath, false, false);
			}
		}

	}

	public static void ExportFbxGameObjectsCopy()// 写入指定文件夹下
	{
		//找到需要导出的物体
		GameObject[] allGameObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject obj in allGameObjects)
		{
			string theDate = DateTime.Now.ToString(BarKeys.StringTable.dvc());
			if (obj.name.StartsWith(BarKeys.StringTable.dvd()))
			{
				string exportpath = Path.Combine(Application.persistentDataPath, BarKeys.StringTable.dve());
				exportpath = Path.Combine(exportpath, theDate + "_" + obj.GetInstanceID() + BarKeys.StringTable.dvf());
				//指定文件夹不存在则创建
				if (!Directory.Exists(Path.GetDirectoryName(exportpath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(exportpath));
				}
				//启用fbx导出组件
				FbxExporter.cdq(obj, exportpath, false, false);
			}
		}

	}

	public void OpenFbxFolder()
	{
		System.Diagnostics.Process.Start(Application.dataPath + BarKeys.StringTable.dvg());
	}

	public void OpenModelFolder()
	{
		System.Diagnostics.Process.Start(Application.dataPath + BarKeys.StringTable.dvh());
	}

	public void OpenLogFolder()
	{
		System.Diagnostics.Process.Start(Application.dataPath + BarKeys.StringTable.dvi());
	}

	public static void ExportFbxGameObjectsThird()// 写入指定文件夹下
	{
		//找到需要导出的物体
		GameObject[] allGameObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
		foreach (GameObject obj in allGameObjects)
		{
			//根据名字判断物体是否要导出
			string theDate = DateTime.Now.ToString(BarKeys.StringTable.dvj());
			if (obj.name.StartsWith(BarKeys.StringTable.dvk()))// 是否以导出的物体名开头
			{
				string exportpath = Path.Combine(Application.persistentDataPath, BarKeys.StringTable.dvl());
				exportpath = Path.Combine(exportpath, theDate + "_" + obj.GetInstanceID() + BarKeys.StringTable.dvm());
				//指定文件夹不存在则创建
				if (!Directory.Exists(Path.GetDirectoryName(exportpath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(exportpath));
				}
				//启用fbx导出组件
				FbxExporter.cdq(obj, exportpath, false, false);
			}
		}

	}
}
