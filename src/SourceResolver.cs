using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Resolves a SourceRequest to a path and hands it to the callback; ImageLoader then loads that
/// path as a texture.
/// </summary>
public class SourceResolver
{
    // The key names the source file in the program's folder.
    public void Resolve(SourceRequest request, Action<string> onResolved)
    {
        onResolved(Path.Combine(Application.persistentDataPath, request.key));
    }
}
