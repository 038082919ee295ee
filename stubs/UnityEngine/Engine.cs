// Stands in for Unity's player loop. Engine is the host's handle (not a Unity type): it registers scenes, prefabs and
// assets, builds and wakes them, runs 1/60 s frames, sends the Unity messages by reflection and runs coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static bool quit;								// set by Application.Quit
		public static string scene;								// current scene name
		public static Action<string> onSceneLoaded;				// called after each scene is built
		public static List<GameObject> objects = new List<GameObject>();	// every live object of the current scene
		public static List<string> errors = new List<string>();	// "Type.Method: message" of exceptions thrown by scripts

		// The messages sent by name; the trigger ones (last) may take the other Collider2D.
		internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, OnGUI, OnDisable, OnDestroy, OnTriggerEnter2D, OnTriggerExit2D }
		static readonly string[] msgNames = Enum.GetNames(typeof(Msg));
		static readonly Dictionary<Type, MethodInfo[]> msgTable = new Dictionary<Type, MethodInfo[]>();

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		static readonly List<AudioSource> sources = new List<AudioSource>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int building;											// > 0 while a builder runs
		static readonly List<GameObject> built = new List<GameObject>();		// made by builders, not yet woken
		static string nextScene;
		static AsyncOperation loading;

		class Prefab : Object { internal Func<GameObject> build; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { resources[path] = new Prefab { name = path, build = build }; }
		public static void RegisterAsset(string path, Object asset) { resources[path] = asset; }

		// Builds and wakes the first scene now.
		public static void Begin(string scene) { Check(scene); LoadNow(scene); }

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < frames && !quit; i++) Step();
		}

		// One frame of 1/60 s.
		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = 1f / 60f;
			float dt = Time.unscaledDeltaTime * Time.timeScale;
			Time.deltaTime = dt;
			Time.unscaledNow += 1.0 / 60.0;
			Time.now += dt;

			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour m = behaviours[i];
				if (!m.started && m.awoken && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy) { m.started = true; Call(m, Msg.Start); }
			}
			while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-9)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Send(Msg.FixedUpdate);
				Physics2D.Simulate(Time.fixedDeltaTime);
				Time.deltaTime = dt;
			}
			Send(Msg.Update);
			ResumeCoroutines();
			for (int i = 0; i < sources.Count; i++) sources[i].Advance(Time.unscaledDeltaTime);
			GUI.BeginFrame();
			Send(Msg.OnGUI);
			Input.EndFrame();

			if (nextScene == null && loading != null && loading.allowSceneActivation) { nextScene = loading.scene; loading.isDone = true; }
			if (nextScene != null) LoadNow(nextScene);
		}

		// Forgets everything: objects, scenes, prefabs, assets, time, input, GUI, quit.
		public static void Reset()
		{
			Unload(false);
			Physics2D.ClearMatrix();
			scenes.Clear(); resources.Clear(); built.Clear(); errors.Clear();
			building = 0;
			quit = false; scene = null; onSceneLoaded = null;
			Time.Reset(); Input.Reset(); GUI.Reset();
			Cursor.visible = true;
			AudioListener.volume = 1f;
		}

		static void Check(string name)
		{
			if (!scenes.ContainsKey(name)) throw new ArgumentException("scene '" + name + "' is not registered");
		}

		internal static void RequestScene(string name) { Check(name); nextScene = name; }

		internal static AsyncOperation RequestSceneAsync(string name)
		{
			Check(name);
			return loading = new AsyncOperation { scene = name, frame = Time.frameCount };
		}

		internal static Object Load(string path) { Object o; return resources.TryGetValue(path, out o) ? o : null; }

		// The old scene's behaviours get OnDisable then OnDestroy (when sent), and every object is marked destroyed.
		static void Unload(bool messages)
		{
			if (messages)
			{
				for (int i = 0; i < behaviours.Count; i++) if (behaviours[i].live) { behaviours[i].live = false; Call(behaviours[i], Msg.OnDisable); }
				for (int i = 0; i < behaviours.Count; i++) if (behaviours[i].awoken) Call(behaviours[i], Msg.OnDestroy);
			}
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); cameras.Clear(); sources.Clear(); coroutines.Clear();
			Physics2D.Clear();
			nextScene = null;
			loading = null;
		}

		static void LoadNow(string name)
		{
			Unload(true);
			scene = name;
			int start = built.Count;
			building++;
			try { scenes[name](); } finally { building--; }
			WakeBuilt(start);
			if (onSceneLoaded != null) onSceneLoaded(name);
		}

		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Prefab p = original as Prefab;
			if ((object)p == null) throw new ArgumentException("Instantiate: only prefab handles from Resources.Load can be instantiated");
			int start = built.Count;
			building++;
			GameObject root;
			try { root = p.build(); } finally { building--; }
			root.transform.position = position;
			root.transform.rotation = rotation;
			WakeBuilt(start);
			return root;
		}

		// Wakes what a builder made (unless an outer builder is still running): Awake and OnEnable per object in creation order.
		static void WakeBuilt(int start)
		{
			if (building > 0) return;
			List<GameObject> list = built.GetRange(start, built.Count - start);
			built.RemoveRange(start, list.Count);
			foreach (GameObject g in list) if (!g.destroyed && g.activeInHierarchy) Wake(g);
		}

		internal static void Created(GameObject g)
		{
			objects.Add(g);
			if (building > 0) built.Add(g);
		}

		internal static void Added(Component c)
		{
			MonoBehaviour m = c as MonoBehaviour;
			if ((object)m != null) { m.messages = Messages(m.GetType()); behaviours.Add(m); }
			else if (c is Collider2D col) Physics2D.Add(col);
			else if (c is Rigidbody2D rb) Physics2D.bodies.Add(rb);
			else if (c is AudioSource s) sources.Add(s);
			else if (c is Camera cam) cameras.Add(cam);
			if ((object)m != null && building == 0 && c.gameObject.activeInHierarchy) WakeOne(m);
		}

		static void Wake(GameObject g)
		{
			for (int i = 0; i < g.components.Count && g.activeInHierarchy; i++) if (g.components[i] is MonoBehaviour m) WakeOne(m);
		}

		static void WakeOne(MonoBehaviour m)
		{
			if (m.destroyed) return;
			if (!m.awoken) { m.awoken = true; Call(m, Msg.Awake); }
			if (m.enabled && !m.live && m.gameObject.activeInHierarchy) { m.live = true; Call(m, Msg.OnEnable); }
		}

		// The object became active in hierarchy: it and its active children wake.
		internal static void Activated(GameObject g)
		{
			Wake(g);
			foreach (Transform c in g.transform.children.ToArray()) if (c.gameObject.activeSelf && g.activeInHierarchy) Activated(c.gameObject);
		}

		// The object became inactive: OnDisable on its enabled behaviours and theirs below, and their coroutines stop.
		internal static void Deactivated(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour m)) continue;
				StopCoroutines(m, null);
				if (m.live) { m.live = false; Call(m, Msg.OnDisable); }
			}
			foreach (Transform c in g.transform.children.ToArray()) if (c.gameObject.activeSelf) Deactivated(c.gameObject);
		}

		internal static void EnabledChanged(MonoBehaviour m)
		{
			if (!m.awoken || m.destroyed || !m.gameObject.activeInHierarchy) return;
			if (m.enabled && !m.live) { m.live = true; Call(m, Msg.OnEnable); }
			else if (!m.enabled && m.live) { m.live = false; Call(m, Msg.OnDisable); }
		}

		// Sends a per-frame message to started, enabled behaviours of active objects.
		static void Send(Msg msg)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour m = behaviours[i];
				if (m.messages[(int)msg] != null && m.started && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy) Call(m, msg);
			}
		}

		internal static void Call(MonoBehaviour m, Msg msg, Collider2D other = null)
		{
			MethodInfo mi = m.messages[(int)msg];
			if (mi == null) return;
			try
			{
				object[] args = msg >= Msg.OnTriggerEnter2D && mi.GetParameters().Length == 1 ? new object[] { other } : null;
				object r = mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator e) m.StartCoroutine(e);
			}
			catch (Exception e) { Error(m.GetType().Name + "." + mi.Name, e); }
		}

		// The message methods a script type declares (any access, also in its base classes).
		static MethodInfo[] Messages(Type type)
		{
			MethodInfo[] found;
			if (msgTable.TryGetValue(type, out found)) return found;
			found = new MethodInfo[msgNames.Length];
			for (int i = 0; i < msgNames.Length; i++)
				for (Type t = type; found[i] == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						ParameterInfo[] ps = mi.GetParameters();
						bool fits = ps.Length == 0 || i >= (int)Msg.OnTriggerEnter2D && ps.Length == 1 && ps[0].ParameterType == typeof(Collider2D);
						if (mi.Name == msgNames[i] && fits) { found[i] = mi; break; }
					}
			return msgTable[type] = found;
		}

		internal static void Error(string where, Exception e)
		{
			string line = where + ": " + e.Message;
			errors.Add(line);
			Console.Error.WriteLine(line + Environment.NewLine + e.StackTrace);
		}

		// Runs the routine to its first yield at once; nothing happens on an inactive object.
		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine)
		{
			if (routine == null || m.destroyed || !m.gameObject.activeInHierarchy) return null;
			Coroutine c = new Coroutine { owner = m, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		// Stops the given routine instance of m, or all of m's when routine is null.
		internal static void StopCoroutines(MonoBehaviour m, IEnumerator routine)
		{
			foreach (Coroutine c in coroutines) if (c.owner == (object)m && (routine == null || c.routine == routine)) c.done = true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { more = false; Error(c.owner.GetType().Name + "." + RoutineName(c.routine), e); }
			if (!more) { c.done = true; return; }
			c.frame = Time.frameCount;
			c.wait = c.routine.Current;
			if (c.wait is WaitForSeconds w) c.until = Time.now + w.seconds;
			if (c.wait is WaitForSecondsRealtime r) c.until = Time.unscaledNow + r.seconds;
		}

		// yield null: next frame; WaitForSeconds: scaled time; WaitForSecondsRealtime: unscaled time; AsyncOperation: when done.
		// Never the frame it yielded in.
		static void ResumeCoroutines()
		{
			for (int i = 0, n = coroutines.Count; i < n; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done || c.frame == Time.frameCount) continue;
				if (c.wait is WaitForSeconds && Time.now + 1e-6 < c.until) continue;
				if (c.wait is WaitForSecondsRealtime && Time.unscaledNow + 1e-6 < c.until) continue;
				if (c.wait is AsyncOperation op && !op.isDone) continue;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// "<LoadGame>d__12" -> "LoadGame"
		static string RoutineName(IEnumerator r)
		{
			string n = r.GetType().Name;
			int a = n.IndexOf('<'), b = n.IndexOf('>');
			return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
		}
	}
}
