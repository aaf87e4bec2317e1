// The project's global name prefixes, keywords and messages. Like BarKeys.StringTable, their text
// is not recovered: each member holds its own name as a placeholder, except the ones marked, which
// hold the plainest value a line of the project fixes (the marking comment names that line).
public static class Global
{
    public static string PrefixOf_Beam = "PrefixOf_Beam"; // Substring(0, 13) compare at ProximityChecker.cs:69
    public static string PrefixOf_BeamX = "PrefixOf_BeamX____"; // Substring(0, 18) compare at ProximityChecker.cs:64
    public static string PrefixOf_MemberZ = "PrefixOf_MemberZ";
    public static string PrefixOf_Item = "PrefixOf_Item";
    public static string PrefixOf_JointLine = "PrefixOf_JointLine";
    public static string PrefixOf_ConnectLine = "PrefixOf_ConnectLine";
    public static string PrefixOf_WireRope_Upper = "PrefixOf_WireRope_Upper";
    public static string PrefixOf_WireRope_Lower = "PrefixOf_WireRope_Lower";
    public static string Symbole_Zaitou_detailed = "Symbole_Zaitou_detailed";
    public static string Symbole_Zaitou_abstract = "Symbole_Zaitou_abstract";
    public static string MainKeyword = "MainKeyword";
    public static string Error5_1 = "Error5_1";
    public static string Error5_1_English = "Error5_1_English";
    public static string Error5_2 = "Error5_2";
    public static string Error5_2_English = "Error5_2_English";
    public static string selectedLanguageSetting = "/language.fir"; // the language file (as StringTable.hm()) that WarningDisplay.cs:93 reads
}
