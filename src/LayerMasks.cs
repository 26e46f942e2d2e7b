/*
 * Gives cached layer indices and single-bit layer masks for the project's named layers, both
 * exposed to Lua through xLua's LuaCallCSharp attribute; each value is computed once, when its
 * class is first used.
 */
using XLua;
using UnityEngine;

/// <summary>
/// Layer indices, for APIs that take a layer number such as GameObject.layer; LayerMask.NameToLayer
/// returns -1 for a name that is not in the project's layer list.
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public static class Layers
{
	public static readonly int Default = LayerMask.NameToLayer("Default");
	public static readonly int Water = LayerMask.NameToLayer("Water");
	public static readonly int UI = LayerMask.NameToLayer("UI");
	public static readonly int Player = LayerMask.NameToLayer("Player");
	public static readonly int Obstacles = LayerMask.NameToLayer("Obstacles");
	public static readonly int Building = LayerMask.NameToLayer("Building");
}

/// <summary>
/// Single-bit masks for physics queries. For example, the built-in Water layer is index 4, so its
/// mask is 1 &lt;&lt; 4 = 16; combine masks with | to test several layers at once.
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public static class LayerMasks
{
	/// <summary>
	/// 通用触碰检测
	/// </summary>
	public static readonly int Default = 1 << LayerMask.NameToLayer("Default");

	/// <summary>
	/// UI的触碰检测
	/// </summary>
	public static readonly int UI = 1 << LayerMask.NameToLayer("UI");

	/// <summary>
	/// 角色的触碰检测
	/// </summary>
	public static readonly int Player = 1 << LayerMask.NameToLayer("Player");

	/// <summary>
	/// 障碍
	/// </summary>
	public static readonly int Obstacles = 1 << LayerMask.NameToLayer("Obstacles");

	/// <summary>
	/// 水面检测
	/// </summary>
	public static readonly int Water = 1 << LayerMask.NameToLayer("Water");
	/// <summary>
	/// 建筑物
	/// </summary>
	public static readonly int Building = 1 << LayerMask.NameToLayer("Building");
}
