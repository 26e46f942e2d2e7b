// Stand-in for MiniJSON (global namespace); the helpers' issue hands it on to LitJson.
using System;

public class MiniJSON
{
    public static object jsonDecode(string json) { throw new NotImplementedException(); }
    public static string jsonEncode(object json) { throw new NotImplementedException(); }
}
