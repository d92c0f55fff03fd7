/*
 * Shadows UnityEngine.Debug with same-named static methods, so Debug calls in the project resolve
 * here. Every method is marked Conditional on UNITY_DEBUG. When that symbol is not defined, the
 * compiler drops the calls entirely, including evaluation of their arguments.
 */
using System;
using System.Diagnostics;

//makes debug calls have the same signatures as Unity Debug calls so that we can uncomment these lines to disable
//future function calls
public static class Debug {
	/// <summary>
	/// A property cannot carry the Conditional attribute, so this getter always forwards to Unity.
	/// </summary>
	public static bool isDebugBuild {
		get {
			return UnityEngine.Debug.isDebugBuild;
		}
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void Log(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.Log(message, context);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void LogError(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogError(message, context);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void LogException(Exception exception)
	{
		UnityEngine.Debug.LogException(exception);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void LogException(Exception exception, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogException(exception, context);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message.ToString());
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void LogWarning(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogWarning(message.ToString(), context);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void DrawLine(UnityEngine.Vector3 start, UnityEngine.Vector3 end, UnityEngine.Color? color = null, float duration = 0f, bool depthTest = true)
	{
		UnityEngine.Debug.DrawLine(start, end, color ?? UnityEngine.Color.white, duration, depthTest);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void DrawRay(UnityEngine.Vector3 start, UnityEngine.Vector3 dir, UnityEngine.Color? color = null, float duration = 0f, bool depthTest = true)
	{
		UnityEngine.Debug.DrawRay(start, dir, color ?? UnityEngine.Color.white, duration, depthTest);
	}
	
	[Conditional("UNITY_DEBUG")]
	public static void Assert(bool condition) {
		if(!condition) {
			throw new Exception(); //throw an exception if the assert fails
		}
	}
}
