/*
 * Checks the shared services: the dialog queue and its pause, music ducking under a sound, HTTP
 * requests run through a coroutine, encrypted prefs and the log file.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

public class ServiceTests
{
	[Fact]
	public void DialogsQueueWhileOneIsShownAndRestoreTime()
	{
		Boot();
		var closed = new List<string>();
		// While a dialog is shown time stops, and a second dialog waits hidden until the first one
		// closes.
		CDialog first = CDialogMgr.Instance.ShowCommon("First", "one", d => closed.Add("ok"), d => closed.Add("cancel"), CDialog.ButtonType.OK);
		CDialog second = CDialogMgr.Instance.ShowCommon("Second", "two");
		Assert.Equal(0f, Time.timeScale);
		Assert.False(second.gameObject.activeSelf);
		Assert.False(Active("CommonDialog(Clone)/CancelButton"));
		Click("OkCenterButton");
		Assert.Equal(new[] { "ok" }, closed);
		Assert.True(second.gameObject.activeSelf);
		Assert.Equal("two", Text("CommonDialog(Clone)/Message"));
		Click("CancelButton");
		// Closing the last dialog puts time back to normal speed.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Active("PopupPanel/CommonDialog(Clone)"));
		NoErrors();
	}

	[Fact]
	public void AudioPlaysLobbyMusicAndFadesItUnderASound()
	{
		Boot();
		AudioSource music = CAudioMgr.Instance.GetComponent<AudioSource>();
		Assert.Equal("Lobby", music.clip.name);
		Assert.True(music.isPlaying);
		User.MusicVolume = 0.5f;
		CAudioMgr.Instance.ApplyMusicVolume();
		Assert.Equal(0.5f, music.volume);
		// Playing the sound drops the music below 0.3 at once, and within 1.6 s it returns near
		// its 0.5 setting.
		CAudioMgr.Instance.PlaySound(new AudioClip(), "theme", true, true);
		EngineHost.Run(0.1f);
		Assert.True(music.volume < 0.3f);
		EngineHost.Run(1.5f);
		Assert.InRange(music.volume, 0.45f, 0.5f);
	}

	[Fact]
	public void HttpGetsAndPostsThroughTheCoroutine()
	{
		Boot();
		// Binding a listener to port 0 gets a free port from the system, which is released and
		// then reused for the HTTP listener.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// The background thread answers exactly two requests, echoing each one's method, path and
		// body.
		new Thread(() =>
		{
			for (int i = 0; i < 2; i++)
			{
				HttpListenerContext ctx = listener.GetContext();
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				byte[] reply = System.Text.Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + body);
				ctx.Response.OutputStream.Write(reply, 0, reply.Length);
				ctx.Response.Close();
			}
		}) { IsBackground = true }.Start();

		CHttp http = new GameObject("Http").AddComponent<CHttp>();
		string got = null, posted = null;
		http.Get("http://127.0.0.1:" + port + "/score", www => got = www.text);
		http.POST("http://127.0.0.1:" + port + "/save", new Dictionary<string, string> { { "gold", "10" } }, www => posted = www.text);
		var clock = Stopwatch.StartNew();
		// Frames are pumped until both callbacks have fired, for at most 10 s.
		while ((got == null || posted == null) && clock.ElapsedMilliseconds < 10000) { EngineHost.Frame(); Thread.Sleep(5); }
		Assert.Equal("GET /score ", got);
		Assert.Equal("POST /save gold=10", posted);
	}

	[Fact]
	public void EncryptSettingKeepsValuesUnreadableInThePrefsFile()
	{
		Boot();
		EncryptSetting.Init();
		EncryptSetting.SetString("bestScore", "secret 42");
		Assert.Equal("secret 42", EncryptSetting.GetString("bestScore"));
		// A key that was never set reads back as empty.
		Assert.Equal("", EncryptSetting.GetString("other"));
		string file = File.ReadAllText(EngineHost.PrefsPath);
		// The prefs file contains neither the key nor the stored value in plain text.
		Assert.DoesNotContain("secret", file);
		Assert.DoesNotContain("bestScore", file);
	}

	[Fact]
	public void LoggerWritesTheLogToItsFile()
	{
		Boot();
		Assert.NotNull(CLogger.Instance);
		UnityEngine.Debug.Log("kick-off logged");
		// The logged line is expected in the file once the application quits.
		Application.Quit();
		Assert.Contains("kick-off logged", File.ReadAllText("mylog.txt"));
	}
}
