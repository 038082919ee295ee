// Stands in for Unity's simple components and assets (camera, renderers, sprites, textures, audio, lights, animator,
// particles) and for the small static services (Time, Cursor, Application, Resources, LayerMask).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The first active, enabled camera on an object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.cameras) if (c.enabled && c.tag == "MainCamera" && c.gameObject.activeInHierarchy) return c;
				return null;
			}
		}

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float aspect { get; set; } = 16f / 9f;

		// Orthographic: screen pixels (y up) to world units around the camera's position.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// Unlike Unity, the camera's rotation is ignored, and this orthographic formula is
			// used even when orthographic is false.
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * w, c.y + (p.y / Screen.height * 2f - 1f) * h, c.z + p.z);
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
	}

	public class Sprite : Object { }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Both do nothing in this stub, unlike Unity, where SetPixel changes the texture's pixels
		/// and Apply uploads them.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public class AudioClip : Object
	{
		public float length { get; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float time { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot;

		public void Play() { isPlaying = clip != null; time = 0f; }
		public void Stop() { isPlaying = false; time = 0f; }
		/// <summary>
		/// Only remembers the clip here, unlike Unity, which plays it.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }

		// Called each frame: time runs by unscaled time * pitch; at the end the clip stops or wraps.
		internal void Advance(float dt)
		{
			if (!isPlaying || !enabled || !gameObject.activeInHierarchy) return;
			if (clip == null || clip.length <= 0f) { Stop(); return; }
			time += dt * pitch;
			if (time < clip.length) return;
			if (loop) time %= clip.length;
			else Stop();
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public void SetInteger(string name, int value) { ints[name] = value; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;
		public Color startColor { get; set; } = Color.white;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play and Stop only set isPlaying here, and no particles are made, unlike Unity.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public struct LayerMask
	{
		public int value { get; set; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		/// <summary>
		/// Empty here, unlike Unity, where it changes the mouse cursor image.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public static class Application
	{
		public static void Quit() { Engine.quit = true; }
	}

	public static class Resources
	{
		// A registered asset, a prefab handle for Instantiate, or null.
		public static Object Load(string path) { return Engine.Load(path); }
	}

	// Game time runs at a fixed 60 frames a second, never by the wall clock.
	public static class Time
	{
		internal static double now, unscaledNow, fixedNow;
		static float scale = 1f, step = 0.02f;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get { return step; } set { step = Math.Max(1e-4f, value); } }
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		public static float time { get { return (float)now; } }
		public static float unscaledTime { get { return (float)unscaledNow; } }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			now = unscaledNow = fixedNow = 0;
			scale = 1f;
			deltaTime = unscaledDeltaTime = 0f;
			step = 0.02f;
			frameCount = 0;
		}
	}
}
