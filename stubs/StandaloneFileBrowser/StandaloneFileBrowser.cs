// Stand-in for StandaloneFileBrowser: the namespace SFB. src/ only names it in a using
// (PylonBuilder.cs) and calls none of its dialogs, so the class holds no members.
namespace SFB
{
    public static class StandaloneFileBrowser
    {
    }
}
