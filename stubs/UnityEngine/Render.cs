// Engine stand-in: renderers, materials, particles and audio. Nothing is drawn or heard: they keep the state
// the scripts set and read (enabled, textures, colours, shader floats, play state and time).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material(string name) { this.name = name; }
		public Material(Material m) { name = m.name; mainTexture = m.mainTexture; color = m.color; foreach (var kv in m.floats) floats[kv.Key] = kv.Value; }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { float v; return floats.TryGetValue(property, out v) ? v : 0; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Vector2 size;
		Material shared, own;
		public Material sharedMaterial { get { return shared; } set { shared = value; own = null; } }
		// As in the engine, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get { if (own == null) { own = shared == null ? new Material("Default") : new Material(shared); own.name = (shared == null ? "Default" : shared.name) + " (Instance)"; shared = own; } return own; }
			set { shared = own = value; }
		}
		internal override Component CloneFor(GameObject target) { Renderer r = (Renderer)base.CloneFor(target); r.own = null; return r; }
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time = 5;
		public readonly List<Vector3> Points = new List<Vector3>();
		internal static void StepAll()
		{
			foreach (TrailRenderer t in Engine.Live().SelectMany(g => g.components.OfType<TrailRenderer>()).ToList())
				if (t.enabled && (t.Points.Count == 0 || t.Points[t.Points.Count - 1] != t.transform.position))
					t.Points.Add(t.transform.position);
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		// No particles are simulated, so there are none to clear.
		public void ClearParticles() { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Empty, as no particles exist here; Unity's Clear removes the live particles.
		/// </summary>
		public void Clear() { }
	}

	public class AudioClip : Object
	{
		public int samples, channels = 1, frequency = 44100;
		public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }
		/// <summary>
		/// The 3D and stream flags are ignored, unlike Unity's Create, which uses them for the
		/// clip.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1, pitch = 1;
		bool playing;
		float started;
		/// <summary>
		/// Play time ignores pitch, and so does isPlaying below, unlike Unity, where pitch changes
		/// the playback rate.
		/// </summary>
		public float time { get { return isPlaying ? (Time.time - started) % (clip == null || clip.length == 0 ? 1 : clip.length) : 0; } set { started = Time.time - value; } }
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - started < clip.length); } }
		public void Play() { playing = true; started = Time.time; }
		public void Stop() { playing = false; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1;
	}
}
