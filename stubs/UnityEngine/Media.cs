// Stand-in for the Unity 4 audio, animation, rendering and GUI types (UnityEngine): plain objects that keep their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
		public override string ToString() { return text; }
	}
	public class Texture : Object { }
	public class AudioClip : Object
	{
		public float length { get; set; }
	}
	public class Material : Object
	{
		public Color color { get; set; }
		public Texture mainTexture { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, playOnAwake = true;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Unlike Unity, isPlaying stays true until Stop even after a non-looping clip would have
		/// ended. playOnAwake never starts playback here.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
	}

	/// <summary>Keeps its parameters and the state last played or triggered.</summary>
	public class Animator : Behaviour
	{
		internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public string state { get; private set; } = "";
		/// <summary>
		/// This is not Unity's hash, so its values match only other values this stub makes, such as
		/// nameHash.
		/// </summary>
		public static int StringToHash(string name) { return name.Aggregate(17, (h, c) => unchecked(h * 31 + c)); }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetTrigger(string name) { state = name; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { nameHash = StringToHash(state) }; }
	}

	public class Renderer : Component
	{
		public Material material { get; } = new Material();
	}
	public class SkinnedMeshRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	/// <summary>
	/// A pinhole camera looking along its forward axis onto a fixed 960 x 640 screen. An orthographic
	/// one, as NGUI's UI camera, maps half the screen height to one unit.
	/// </summary>
	public class Camera : Behaviour
	{
		public const float ScreenWidth = 960, ScreenHeight = 640;
		public float fieldOfView = 60f;
		public bool orthographic;
		public static Camera[] allCameras
		{
			get { return EngineHost.ActiveObjects().SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled).ToArray(); }
		}
		float Focal { get { return ScreenHeight / 2 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// Always projects with perspective, even when orthographic is set. Unity uses the
			// orthographic size for such a camera.
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Math.Abs(p.z) < 1e-4f ? 1e-4f : p.z;
			return new Vector3(ScreenWidth / 2 + p.x * Focal / z, ScreenHeight / 2 + p.y * Focal / z, p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			if (orthographic)
				return transform.position + transform.rotation * new Vector3((position.x - ScreenWidth / 2) / (ScreenHeight / 2), (position.y - ScreenHeight / 2) / (ScreenHeight / 2), position.z);
			Vector3 p = new Vector3((position.x - ScreenWidth / 2) * position.z / Focal, (position.y - ScreenHeight / 2) * position.z / Focal, position.z);
			return transform.position + transform.rotation * p;
		}
	}

	public sealed class GUIText : Component
	{
		public string text = "";
		public Material material { get; } = new Material();
	}

	/// <summary>Labels drawn this frame are kept for the host to print.</summary>
	public class GUI
	{
		internal static readonly List<string> labels = new List<string>();
		public static Color color { get; set; }
		public static void Label(Rect position, string text) { labels.Add(text); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
