/*
 * The game's logging entry point: every message goes on to Unity's Debug, so log lines can be
 * switched or redirected in one place.
 */
using UnityEngine;

public static class UDebug
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void Log(object message, Object context)
	{
		Debug.Log(message, context);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}
