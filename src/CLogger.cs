/*
 * Copies every Unity log message and its stack trace into mylog.txt while a CLogger component is
 * enabled.
 */
using UnityEngine;
using System.IO;

public class CLogger : MonoBehaviour
{
	/// <summary>
	/// Opened when the class is first used, and File.Create empties any earlier log.
	/// </summary>
	private static StreamWriter _writer = new StreamWriter(File.Create("mylog.txt"));
	private static CLogger _instance;
	private static GameObject _container;

	public void Awake()
	{	
	}
	
	public static CLogger Instance
	{
		get
		{
			// Searched on every access, and a LogMaster object is created only when no CLogger
			// exists.
			_instance = FindObjectOfType(typeof(CLogger)) as CLogger;
			if (_instance == null)
			{
				_container = new GameObject("LogMaster");
				_instance = _container.AddComponent(typeof(CLogger)) as CLogger;
			}
			
			return _instance;
		}
	}
	
	private void OnEnable ()
	{
		Application.RegisterLogCallback(HandleLog);
	}

	private void OnDisable ()
	{
		Application.RegisterLogCallback(null);
	}
	
	private void OnApplicationQuit()
	{
		_writer.Close();
	}

	private void HandleLog(string logString, string stackTrace, LogType type)
	{
		_writer.WriteLine(logString);
		_writer.WriteLine(stackTrace);
		_writer.WriteLine();
		// Flushing after each entry keeps the file complete even if OnApplicationQuit never runs.
		_writer.Flush();
	}
}
