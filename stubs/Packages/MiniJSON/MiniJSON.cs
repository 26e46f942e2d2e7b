// Stand-in for MiniJSON (global namespace): JSON text to and from Hashtable (objects), ArrayList (arrays),
// string, double, bool and null, handed on to LitJson. A number alone decodes to its double; invalid JSON
// decodes to null.
using System;
using System.Collections;
using System.Globalization;
using LitJson;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            JsonData d = JsonMapper.ToObject(json);
            // LitJson keeps no value for a number alone (nor for empty text): it is parsed here.
            if (d.GetJsonType() == JsonType.None)
                return double.TryParse(json, NumberStyles.Float, CultureInfo.InvariantCulture, out double n) ? n : null;
            return FromData(d);
        }
        catch (JsonException) { return null; }
    }

    static object FromData(JsonData d)
    {
        if (d == null) return null;
        if (d.IsObject)
        {
            Hashtable table = new Hashtable();
            foreach (string key in d.Keys) table[key] = FromData(d[key]);
            return table;
        }
        if (d.IsArray)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < d.Count; i++) list.Add(FromData(d[i]));
            return list;
        }
        if (d.IsString) return (string)d;
        if (d.IsBoolean) return (bool)d;
        if (d.IsInt) return (double)(int)d;
        if (d.IsLong) return (double)(long)d;
        return (double)d;
    }

    public static string jsonEncode(object json)
    {
        JsonWriter writer = new JsonWriter();
        Write(writer, json);
        return writer.ToString();
    }

    static void Write(JsonWriter w, object value)
    {
        switch (value)
        {
            case null: w.Write(null); break;
            case string s: w.Write(s); break;
            case bool b: w.Write(b); break;
            case IDictionary dict:
                w.WriteObjectStart();
                foreach (DictionaryEntry e in dict) { w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture)); Write(w, e.Value); }
                w.WriteObjectEnd();
                break;
            case IEnumerable list:
                w.WriteArrayStart();
                foreach (object o in list) Write(w, o);
                w.WriteArrayEnd();
                break;
            case int or long or short or byte: w.Write(Convert.ToInt64(value)); break;
            case IConvertible c: w.Write(c.ToDouble(CultureInfo.InvariantCulture)); break;
            default: w.Write(value.ToString()); break;
        }
    }
}
