// Stand-ins for the parts of the game engine that need a renderer, a sound device or an animation
// system: plain records that keep what the scripts set (Animator parameters and states, audio
// sources and mixer values, renderers, materials, lights, line renderers, cameras, lightmaps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Sprite : Object { public Texture2D texture; }
	public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
	public class Mesh : Object { public Vector3[] vertices = new Vector3[0]; }

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		public Shader shader;
		public Texture mainTexture;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; color = source.color; shader = source.shader; mainTexture = source.mainTexture; colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats); vectors = new Dictionary<string, Vector4>(source.vectors); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.white; }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { return floats.TryGetValue(property, out float f) ? f : 0f; }
		public void SetVector(string property, Vector4 value) { vectors[property] = value; }
		public Vector4 GetVector(string property) { return vectors.TryGetValue(property, out Vector4 v) ? v : Vector4.zero; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material[] sharedMaterials = new Material[0];
		Material instance;
		public Material material
		{
			get { if (instance == null) { instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); sharedMaterial = instance; } return instance; }
			set { instance = value; sharedMaterial = value; }
		}
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class LineRenderer : Renderer
	{
		List<Vector3> points = new List<Vector3>();
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public int positionCount
		{
			get { return points.Count; }
			set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); }
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
		public void SetPositions(Vector3[] positions) { points = positions.ToList(); }
		public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, points.Count); points.CopyTo(0, positions, 0, n); return n; }
	}

	public enum LightType { Spot, Directional, Point }
	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public Color backgroundColor = Color.black;
		public int cullingMask = -1;
		/// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
		public Vector3 WorldToScreenPoint(Vector3 position) { return transform.InverseTransformPoint(position); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.TransformPoint(position); }
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color ambientSkyColor = Color.grey;
		public static Color ambientLight = Color.grey;
		public static bool fog;
		public static Color fogColor = Color.grey;
	}

	public class LightmapData
	{
		public Texture2D lightmapColor;
		public Texture2D lightmapDir;
	}
	public static class DynamicGI
	{
		public static int environmentUpdates;
		public static void UpdateEnvironment() { environmentUpdates++; }
	}
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; } = true;
		public bool isStopped { get { return !isPlaying; } }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { }
		public void Emit(int count) { }
	}

	public class RuntimeAnimatorController : Object { }
	public class Avatar : Object { }

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime;
		public float length;
		public float speed;
		public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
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
		public bool applyRootMotion;
		public string currentState;
		float stateStarted;

		internal override void ResetState() { typeof(Animator).GetField("parameters", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(this, new Dictionary<string, object>(parameters)); }

		public void SetTrigger(string name) { parameters[name] = true; triggers.Add(name); }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public bool GetTrigger(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b && triggers.Contains(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; stateStarted = Time.time - normalizedTime; }
		public void Rebind() { parameters.Clear(); currentState = null; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { stateName = currentState, normalizedTime = (Time.time - stateStarted) * speed, length = 1f, speed = speed };
		}
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class AudioClip : Object
	{
		public float length;
		public int samples, frequency = 44100, channels = 1;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Keeps what was set; Play marks it playing until its clip's length has passed (unless it loops).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float volumeValue = 1f;
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		float startedAt = -1f;
		bool paused;
		float pausedTime;
		/// <summary>Clips given to PlayOneShot, in order.</summary>
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || paused || !isActiveAndEnabled) return false;
				return loop || clip == null || Time.time - startedAt < clip.length / Math.Max(Math.Abs(pitch), 1e-3f);
			}
		}
		public float time { get { return startedAt < 0f ? 0f : paused ? pausedTime : Time.time - startedAt; } set { startedAt = Time.time - value; } }
		public void Play() { startedAt = Time.time; paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { startedAt = Time.time + delay; paused = false; }
		public void Stop() { startedAt = -1f; paused = false; }
		public void Pause() { if (startedAt >= 0f && !paused) { pausedTime = Time.time - startedAt; paused = true; } }
		public void UnPause() { if (paused) { startedAt = Time.time - pausedTime; paused = false; } }
		public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { oneShots.Add(c); }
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
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return values.Remove(name); }
		public AudioMixerGroup[] FindMatchingGroups(string subPath) { return groups.Where(g => g.name.Contains(subPath)).ToArray(); }
	}
}
