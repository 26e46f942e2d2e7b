/*
 * Exposes the statistics calls to Lua scripts through XLua's LuaCallCSharp attribute, with each
 * static method passing its arguments unchanged to the matching StatisticsInterface method.
 */
using XLua;
using UnityEngine;

/// <summary>
/// GenFlag.No is passed to the attribute; the class keeps no state, so no instance of this
/// component is needed to make the calls.
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public class ThirdStatisticsManager : MonoBehaviour
{
	public static void Login(string param)
	{
		StatisticsInterface.Login(param);
	}

	public static bool IsEnabled()
	{
		return StatisticsInterface.IsEnabled();
	}

	public static void Logout()
	{
		StatisticsInterface.Logout();
	}

	public static void Exit()
	{
		StatisticsInterface.Exit();
	}

	public static void StartGame(string levelid)
	{
		StatisticsInterface.StartGame(levelid);
	}

	public static void FinishGame(string levelid)
	{
		StatisticsInterface.FinishGame(levelid);
	}

	public static void GameFail(string levelid, string reason)
	{
		StatisticsInterface.GameFail(levelid, reason);
	}

	public static void ButtonClick(string name)
	{
		StatisticsInterface.ButtonClick(name);
	}

	public static void SetPlayerInfo(string param)
	{
		StatisticsInterface.SetPlayerInfo(param);
	}

	public static void CustomEvent(string param)
	{
		StatisticsInterface.CustomEvent(param);
	}
}
