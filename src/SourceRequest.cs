/// <summary>
/// What ImageLoader asks SourceResolver for: a key and a number (0 at every caller).
/// </summary>
public class SourceRequest
{
    public string key;
    public int number;
}
