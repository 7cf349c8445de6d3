// Stand-ins for the parts of the game engine that need a renderer, a sound device or an animation
// system: plain records that keep what the scripts set (Animator parameters and states, audio
// sources and mixer values, renderers, materials, lights, line renderers, cameras, lightmaps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Plain records standing in for engine rendering, audio and animation: nothing is drawn,
	/// played or blended, and each object keeps the values set on it so tests can read them back.
	/// </summary>
	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Sprite : Object { }
	/// <summary>
	/// Unlike Unity, which gives null for an unknown shader name, this stub always returns a new
	/// Shader with the name asked for.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
	public class Mesh : Object { public Vector3[] vertices = new Vector3[0]; }
	public class CanvasRenderer { public Mesh mesh; public void SetMesh(Mesh mesh) { this.mesh = mesh; } }

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		public Shader shader;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { return floats.TryGetValue(property, out float f) ? f : 0f; }
		public void SetVector(string property, Vector4 value) { vectors[property] = value; }
		public Vector4 GetVector(string property) { return vectors.TryGetValue(property, out Vector4 v) ? v : Vector4.zero; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		List<Vector3> points = new List<Vector3>();
		public int positionCount
		{
			get { return points.Count; }
			set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); }
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
	}

	public enum LightType { Directional, Point }
	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
	}

	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color ambientSkyColor = Color.grey;
	}

	public class LightmapData
	{
		public Texture2D lightmapColor;
		public Texture2D lightmapDir;
	}
	public static class DynamicGI
	{
		public static int environmentUpdates;
		/// <summary>
		/// Only counts calls; Unity recomputes the environment lighting.
		/// </summary>
		public static void UpdateEnvironment() { environmentUpdates++; }
	}
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
	}

	public class ParticleSystem : Component { }

	public class RuntimeAnimatorController : Object { }
	public class Avatar : Object { }

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
	}

	/// <summary>Keeps the parameters and triggers it was given, and the state it was told to play.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		/// <summary>Every trigger set, in order (what a clip would have reacted to).</summary>
		public readonly List<string> triggers = new List<string>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		public float speed = 1f;
		public string currentState;
		float stateStarted;

		internal override void ResetState() { typeof(Animator).GetField("parameters", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, new Dictionary<string, object>(parameters)); }

		public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; stateStarted = Time.time - normalizedTime; }
		/// <summary>
		/// The layer argument is ignored. normalizedTime here is the seconds since Play times
		/// speed, not a fraction of the state's length as in Unity. For example, Play at time 2
		/// with normalizedTime 0.5 and speed 1 reads 1.5 at time 3.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = (Time.time - stateStarted) * speed };
		}
	}

	public class StateMachineBehaviour : ScriptableObject { }

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>Keeps what was set; Play marks it playing until its clip's length has passed (unless it loops).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float volumeValue = 1f;
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public float pitch = 1f;
		public bool loop;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		float startedAt = -1f;

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || !isActiveAndEnabled) return false;
				return loop || clip == null || Time.time - startedAt < clip.length / Math.Max(Math.Abs(pitch), 1e-3f);
			}
		}
		public void Play() { startedAt = Time.time; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { public AudioMixer audioMixer; }

	/// <summary>Keeps the exposed parameters it was given.</summary>
	public class AudioMixer : Object
	{
		public readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public AudioMixerGroup[] groups = new AudioMixerGroup[0];
		/// <summary>
		/// Any name is stored and true is always returned; Unity returns false for a parameter the
		/// mixer does not expose.
		/// </summary>
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}
}
