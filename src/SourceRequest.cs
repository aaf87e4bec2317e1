/// <summary>
/// What ImageLoader asks SourceResolver for: a key (idr) and a number (ids, 0 at every caller).
/// </summary>
public class SourceRequest
{
    public string idr;
    public int ids;
}
