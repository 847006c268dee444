/*
 * Wraps UnityEngine.Debug in a class in the global namespace, so an unqualified Debug in the
 * game's code binds here even where UnityEngine is imported, and each method forwards its
 * arguments unchanged. The logging and line-drawing methods carry Conditional("UNITY_EDITOR"). In
 * builds without that symbol the compiler drops every call to them, including the evaluation of
 * their arguments. isDebugBuild and Break have no such attribute and stay in every build.
 */
using System;
using UnityEngine;
using System.Diagnostics;

public static class Debug
{
	/// <summary>
	/// Whether or not the game is a debug build. The specific build configuration must be correctly set.
	/// </summary>
	/// <returns>The result of testing the <c>UnityEngine.Debug.isDebugBuild</c> condition.</returns>
	public static bool isDebugBuild
	{
		// Readable in every build, since this property carries no Conditional attribute.
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	/// <summary>
	/// Pauses the editor.
	/// </summary>
	public static void Break()
	{
		// Has no Conditional attribute, so a call here is kept in player builds as well.
		UnityEngine.Debug.Break();
	}

	/// <summary>
	/// Logs message to the Unity Console.
	/// </summary>
	/// <param name="message">object to be logged.</param>
	[Conditional ("UNITY_EDITOR")]
	public static void Log (object message)
	{
		// Because the method is conditional, a costly message expression at the call site costs
		// nothing outside the editor.
		UnityEngine.Debug.Log(message);
	}

	/// <summary>
	/// Logs a warning to the Unity console.
	/// </summary>
	/// <param name="message">String or object to be converted to string representation for display.</param>
	[Conditional ("UNITY_EDITOR")]
	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	/// <summary>
	/// A variant of <see cref="Debug.LogWarning"/> that logs a warning message to the console and prints the Object context.
	/// </summary>
	/// <param name="message">String or object to be converted to string representation for display.</param>
	/// <param name="context">Object to which the message applies.</param>
	[Conditional ("UNITY_EDITOR")]
	public static void LogWarning(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogWarning(message, context);
	}

	/// <summary>
	/// A variant of Debug.Log that logs an error message to the console.
	/// </summary>
	/// <param name="message">String or object to be converted to string representation for display.</param>
	[Conditional ("UNITY_EDITOR")]
	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	/// <summary>
	/// A variant of <see cref="Debug.LogError"/> that logs an error message to the console and prints the Object context.
	/// </summary>
	/// <param name="message">String or object to be converted to string representation for display.</param>
	/// <param name="context">Object to which the message applies.</param>
	[Conditional ("UNITY_EDITOR")]
	public static void LogError(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogError(message, context);
	}

	/// <summary>
	/// Draws a line in the scene view.
	/// </summary>
	[Conditional ("UNITY_EDITOR")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
		// With no duration argument, the line shows for a single frame, so callers must draw it
		// every frame to keep it visible.
		UnityEngine.Debug.DrawLine(start, end, color);
	}

	/// <summary>
	/// A variant of <see cref="Debug.Log"/> that logs an exception message to the console.
	/// </summary>
	/// <param name="exception">Runtime Exception.</param>
	[Conditional ("UNITY_EDITOR")]
	public static void LogException(Exception exception)
	{
		// This is also compiled out outside the editor, so exceptions sent here are not logged in
		// player builds.
		UnityEngine.Debug.LogException(exception);
	}
}
