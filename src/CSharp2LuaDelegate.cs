/// <summary>
/// A reply handed from C# to Lua as one string (JSON).
/// </summary>
public delegate void CSharp2LuaDelegate(string param);
