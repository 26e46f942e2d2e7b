/*
 * Thin static wrappers over a Java statistics class reached through Unity's Android bridge. Each
 * call opens an AndroidJavaClass for JAVA_CLASS_NAME, invokes one static Java method with its
 * string arguments, and disposes the handle when the method ends through the using declaration. No
 * handle is held between calls, nothing is cached, and the wrappers do not check the platform
 * first.
 */
using System;
using UnityEngine;

public class StatisticsInterface
{
	/// <summary>
	/// Fully qualified Java class name that every method in this class looks up.
	/// </summary>
	public const string JAVA_CLASS_NAME = "com.melrinia.base.Statistics";

	public static void Login(string param)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("login", param);
	}

	public static bool IsEnabled()
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		// The Java method takes no arguments, hence the empty array, and its return value is
		// marshalled as a boolean.
		return androidJavaClass.CallStatic<bool>("hasStatistics", Array.Empty<object>());
	}

	public static void Logout()
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("logout");
	}

	public static void Exit()
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("exit");
	}

	public static void StartGame(string levelid)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("startGame", levelid);
	}

	public static void FinishGame(string levelid)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("finishGame", levelid);
	}

	public static void GameFail(string levelid, string reason)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("gameFail", levelid, reason);
	}

	public static void ButtonClick(string name)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("buttonClick", name);
	}

	public static void SetPlayerInfo(string param)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("setPlayerInfo", param);
	}

	public static void CustomEvent(string param)
	{
		using AndroidJavaClass androidJavaClass = new AndroidJavaClass(JAVA_CLASS_NAME);
		androidJavaClass.CallStatic("customEvent", param);
	}
}
