/*
 * Loads a texture into a UI RawImage in two stages. A public load method builds a request with a
 * key from the string table and hands it to a new resolver together with OnSourceResolved. When
 * that callback receives a path, it starts a coroutine that downloads the texture and assigns it.
 * Apart from rawImage, no state is shared between calls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ImageLoader : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before any download finishes, since LoadImage writes to it without a check.
	/// </summary>
	public RawImage rawImage;

	private IEnumerator LoadImage(string path)
	{
		using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(path))
		{
			// Suspends the coroutine until the request completes; the using block disposes the
			// request only after the texture has been taken from it.
			yield return request.SendWebRequest();
			rawImage.texture = ((DownloadHandlerTexture)request.downloadHandler).texture;
		}
	}

	/// <summary>
	/// The five Load methods differ only in the key string. number is zero in each.
	/// </summary>
	public void LoadFromSourceA()
	{
		SourceRequest sourceRequest = new SourceRequest();
		sourceRequest.key = BarKeys.StringTable.b();
		sourceRequest.number = 0;
		new SourceResolver().Resolve(sourceRequest, OnSourceResolved);
	}

	private void OnSourceResolved(string path)
	{
		// Runs the download as a coroutine so the caller is not blocked while the texture loads.
		StartCoroutine(LoadImage(path));
	}

	public void LoadFromSourceB()
	{
		SourceRequest sourceRequest = new SourceRequest();
		sourceRequest.key = BarKeys.StringTable.c();
		sourceRequest.number = 0;
		new SourceResolver().Resolve(sourceRequest, OnSourceResolved);
	}

	public void LoadFromSourceC()
	{
		SourceRequest sourceRequest = new SourceRequest();
		sourceRequest.key = BarKeys.StringTable.d();
		sourceRequest.number = 0;
		new SourceResolver().Resolve(sourceRequest, OnSourceResolved);
	}

	public void LoadFromSourceD()
	{
		SourceRequest sourceRequest = new SourceRequest();
		sourceRequest.key = BarKeys.StringTable.e();
		sourceRequest.number = 0;
		new SourceResolver().Resolve(sourceRequest, OnSourceResolved);
	}

	public void LoadFromSourceE()
	{
		SourceRequest sourceRequest = new SourceRequest();
		sourceRequest.key = BarKeys.StringTable.f();
		sourceRequest.number = 0;
		new SourceResolver().Resolve(sourceRequest, OnSourceResolved);
	}
}
