// Stand-in for the game engine's player (namespace UnityEngine): scene loading through the
// builders that the start registers, the frame loop (Start, Update, coroutines, LateUpdate, OnGUI,
// 60 frames a second paced to the wall clock), message calls, and the text commands that play the
// game, read from standard input or given by tests; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(float, Object)> destroyQueue = new List<(float, Object)>();
		internal static List<string> screen = new List<string>();
		internal static int suppress;
		internal static int pendingLevel = -1;
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<Event> events = new List<Event>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static List<string> drawn = new List<string>();
		static double nextFrame;

		public static TextWriter Out = Console.Out;
		public static TextWriter Error = Console.Error;

		public static void Register(int level, Action build) => scenes[level] = build;

		/// <summary>Destroys every object not kept by DontDestroyOnLoad, builds the scene, then wakes
		/// its objects, as loading a scene file does.</summary>
		public static void Load(int level)
		{
			foreach (var o in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) Object.DestroyImmediate(o);
			int first = objects.Count;
			suppress++;
			try { scenes[level](); }
			finally { suppress--; }
			foreach (var o in objects.Skip(first).Where(o => o.transform.parent == null && o.activeSelf).ToList()) Activate(o);
		}

		/// <summary>Forgets every object, coroutine, input and setting, for a fresh start in tests.</summary>
		public static void Reset()
		{
			foreach (var o in objects) { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); }
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			events.Clear();
			drawn.Clear();
			Input.held.Clear();
			Input.down.Clear();
			Input.up.Clear();
			Input.axes.Clear();
			Input.mouse = Vector2.zero;
			GUI.typed = null;
			Physics.Reset();
			Time.timeScale = 1;
			Time.time = 0;
			pendingLevel = -1;
		}

		public static void Run(TextReader input)
		{
			string line;
			while ((line = input.ReadLine()) != null) Command(line);
			PlayerPrefs.Save();
		}

		public static void Command(string line)
		{
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return;
			string rest = line.Trim().Substring(words[0].Length).Trim();
			try
			{
				switch (words[0])
				{
					case "frames": for (int i = int.Parse(words[1]); i > 0; i--) Frame(); return;
					case "wait": for (int i = (int)Math.Round(Number(words[1]) * 60); i > 0; i--) Frame(); return;
					case "mouse": Move(words); Frame(); return;
					case "click":
						Move(words);
						events.Add(new Event { type = EventType.MouseDown, mousePosition = Input.mouse });
						events.Add(new Event { type = EventType.MouseUp, mousePosition = Input.mouse });
						Frame();
						return;
					case "key":
						Press(words[1]);
						Frame();
						Input.held.Remove(words[1]);
						Input.up.Add(words[1]);
						return;
					case "hold": Press(words[1]); Frame(); return;
					case "release": Input.held.Remove(words[1]); Input.up.Add(words[1]); Frame(); return;
					case "axis":
						Input.axes[rest.Substring(0, rest.LastIndexOf(' '))] = Number(words[words.Length - 1]);
						Frame();
						return;
					case "type": GUI.typed = rest; Frame(); return;
					case "focus":
						foreach (var mb in Behaviours()) Call(mb, "OnApplicationFocus", rest == "1");
						Frame();
						return;
					case "screen": Frame(); PrintScreen(); return;
					case "objects":
						Frame();
						foreach (var o in objects.Where(o => o.activeInHierarchy))
							Out.WriteLine(o.name + " [" + o.tag + "] " + o.transform.position);
						return;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Error.WriteLine("bad command: " + line);
				return;
			}
			Error.WriteLine("unknown command: " + line);
		}

		static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		static void Move(string[] words)
		{
			var to = new Vector2(Number(words[1]), Number(words[2]));
			Input.axes["Mouse X"] = to.x - Input.mouse.x;
			Input.axes["Mouse Y"] = Input.mouse.y - to.y;
			Input.mouse = to;
		}

		static void Press(string name)
		{
			Input.held.Add(name);
			Input.down.Add(name);
			if (Enum.TryParse<KeyCode>(name, out var key))
				events.Add(new Event { type = EventType.KeyDown, keyCode = key, mousePosition = Input.mouse });
		}

		static void PrintScreen()
		{
			Out.WriteLine("screen:");
			foreach (var line in drawn) Out.WriteLine("  " + line);
			foreach (var t in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<GUIText>()))
				if (t.enabled) Out.WriteLine("  GUIText " + (Vector2)t.transform.position + " " + t.text.Replace("\n", " | "));
			Out.WriteLine("  timeScale " + Time.timeScale.ToString("0.####", CultureInfo.InvariantCulture));
			var effect = Camera.main?.GetComponent<ColorCorrectionCurves>();
			if (effect) Out.WriteLine("  saturation " + effect.saturation.ToString("0.##", CultureInfo.InvariantCulture));
		}

		/// <summary>One frame of 1/60 s: physics, Start, Update, coroutines, LateUpdate, OnGUI for
		/// each input event and then Repaint, delayed destroys and a pending scene load.</summary>
		public static void Frame()
		{
			double now = Time.clock.Elapsed.TotalSeconds;
			if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
			nextFrame = Math.Max(nextFrame, now) + 1.0 / 60;

			Time.frameCount++;
			// deltaTime is always timeScale / 60 here, however much real time the frame took.
			// Unity measures deltaTime from the real frame time. So under timeScale 0.0001 each
			// stub frame advances Time.time by 0.0001/60.
			Time.deltaTime = Time.timeScale / 60;
			Time.time += Time.deltaTime;
			Physics.Step(Time.deltaTime);
			var live = Behaviours();
			foreach (var mb in live)
				if (Ready(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
			foreach (var mb in live) if (Ready(mb) && mb.started) Call(mb, "Update");
			foreach (var co in coroutines.ToList())
				if (co.done) continue;
				else if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (co.startFrame < Time.frameCount && Time.time >= co.resumeAt) Advance(co);
			coroutines.RemoveAll(c => c.done);
			foreach (var mb in live) if (Ready(mb) && mb.started) Call(mb, "LateUpdate");

			screen = new List<string>();
			var guis = Behaviours().Where(mb => Find(mb.GetType(), "OnGUI") != null).ToList();
			// Each OnGUI pass gets only the queued input events and then a final Repaint. Unity
			// also sends Layout events, which this stub never sends.
			foreach (var e in events.Append(new Event { type = EventType.Repaint, mousePosition = Input.mouse }))
				foreach (var mb in guis)
					if (Ready(mb))
					{
						Event.current = e;
						GUI.Begin(mb);
						Call(mb, "OnGUI");
					}
			drawn = screen;

			foreach (var d in destroyQueue.Where(d => d.Item1 <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				Object.DestroyImmediate(d.Item2);
			}
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				Load(level);
			}
			events.Clear();
			GUI.typed = null;
			Input.down.Clear();
			Input.up.Clear();
			Input.axes["Mouse X"] = Input.axes["Mouse Y"] = 0;
		}

		static List<MonoBehaviour> Behaviours() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
		static bool Ready(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

		internal static void Activate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Awaken(mb);
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void StopCoroutines(GameObject go, MonoBehaviour owner = null)
		{
			foreach (var co in coroutines)
				if (ReferenceEquals(co.owner.gameObject, go) && (owner == null || ReferenceEquals(co.owner, owner))) co.done = true;
		}

		/// <summary>OnDisable for the object and its active children; their coroutines stop.</summary>
		internal static void Deactivate(GameObject go)
		{
			StopCoroutines(go);
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed) Call(mb, "OnDisable");
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine, startFrame = Time.frameCount };
			if (!owner || !owner.gameObject.activeInHierarchy)
			{
				Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return co;
			}
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e)
			{
				co.done = true;
				Error.WriteLine(e);
				return;
			}
			// Any yielded value other than WaitForSeconds gives resumeAt 0, so the coroutine
			// resumes on the next frame. That includes a Coroutine or WaitForEndOfFrame. Unity
			// instead waits for a yielded Coroutine to finish and resumes WaitForEndOfFrame later
			// in the same frame.
			co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}

		internal static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}

		/// <summary>Calls a message on a behaviour; an exception is printed and the frame goes on.
		/// A method that returns IEnumerator is started as a coroutine.</summary>
		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			var m = Find(mb.GetType(), name);
			if (m == null) return;
			try
			{
				var ps = m.GetParameters();
				if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
					arg = Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture);
				if (m.Invoke(mb, ps.Length == 0 ? null : new[] { arg }) is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Error.WriteLine(e.InnerException);
			}
		}
	}
}
