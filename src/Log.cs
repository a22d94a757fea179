/*
 * The game's logging front, written to the engine's console. A message with arguments is a
 * composite format string; one without is printed as it is, braces and all.
 */
using System;
using UnityEngine;

public static class Log
{
	public static void Info(string format, params object[] args)
	{
		Debug.Log(Format(format, args));
	}

	public static void Warning(string format, params object[] args)
	{
		Debug.LogWarning(Format(format, args));
	}

	public static void Error(string format, params object[] args)
	{
		Debug.LogError(Format(format, args));
	}

	/// <summary>
	/// Temporary debug output.
	/// </summary>
	public static void Temp(string message)
	{
		Debug.Log("[temp] " + message);
	}

	public static void Exception(Exception exception)
	{
		Debug.LogException(exception);
	}

	static string Format(string format, object[] args)
	{
		if (args == null || args.Length == 0)
			return format;
		return string.Format(format, args);
	}
}
