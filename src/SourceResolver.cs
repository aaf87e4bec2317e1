using System;

/// <summary>
/// Resolves a SourceRequest to a path and hands it to the callback; ImageLoader then loads that
/// path as a texture.
/// </summary>
public class SourceResolver
{
    public void eta(SourceRequest request, Action<string> onResolved)
    {
        throw new NotImplementedException();
    }
}
