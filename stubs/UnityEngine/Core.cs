// Stand-in for the Unity engine (UnityEngine): objects, game objects and components with their
// lifecycle, coroutines, SendMessage, Instantiate and Destroy, and HostLoop, the frame loop that
// the host calls in place of the engine's player. It draws nothing and simulates no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return other is Object o ? this == o : other is null && destroyed; }

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public static T Instantiate<T>(T original) where T : Object
		{
			if (original is GameObject go)
				return GameObject.Clone(go, null, null) as T;
			// A component is copied alone and left off its object's component list. Unity's
			// Instantiate of a component copies its whole game object.
			Object copy = (Object)original.MemberwiseClone();
			copy.name = original.name + "(Clone)";
			return (T)copy;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return GameObject.Clone(original as GameObject, position, rotation) as T;
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!(obj is null))
				HostLoop.pendingDestroy.Add(obj);
		}

		/// <summary>
		/// Empty in this stub; Unity keeps the object through scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		/// <summary>Called once the component is on its object, for components that bring others.</summary>
		internal virtual void Attached() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (this is MonoBehaviour m && m.awoken && gameObject.activeInHierarchy)
					HostLoop.Call(m, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return HostLoop.StartCoroutine(this, routine); }

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in HostLoop.coroutines)
				if (c.routine == routine)
					c.done = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type t = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
			transform = (Transform)Attach(t);
			all.Add(this);
			foreach (Type c in components.Where(c => c != t))
				AddComponent(c);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			ActivationChanged(was);
		}

		internal void ActivationChanged(bool was)
		{
			bool now = activeInHierarchy;
			if (!was && now)
				Activate();
			else if (was && !now)
				Deactivate();
		}

		void Activate()
		{
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray())
				Wake(m);
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeInHierarchy)
					child.gameObject.Activate();
		}

		void Deactivate()
		{
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour m && m.awoken && m.enabled)
				{
					HostLoop.Call(m, "OnDisable");
					foreach (Coroutine co in HostLoop.coroutines)
						if (co.owner == m)
							co.done = true;
				}
				// As in Unity, an animator starts again from its default state once re-enabled.
				if (c is Animator a)
					a.Play("New State");
			}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf)
					child.gameObject.Deactivate();
		}

		Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			c.Attached();
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = Attach(type);
			if (c is MonoBehaviour m)
				Wake(m);
			return c;
		}

		/// <summary>A script on an object active in the hierarchy gets Awake once, then OnEnable while enabled.</summary>
		void Wake(MonoBehaviour m)
		{
			if (!m.awoken && activeInHierarchy)
			{
				m.awoken = true;
				HostLoop.Call(m, "Awake");
			}
			if (m.enabled && activeInHierarchy)
				HostLoop.Call(m, "OnEnable");
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		/// <summary>Self first, whatever its state, then the active children depth first.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = components.OfType<T>().ToList();
			foreach (Transform child in transform.children)
				child.gameObject.Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found)
		{
			if (!activeInHierarchy)
				return;
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children)
				child.gameObject.Collect(found);
		}

		/// <summary>Calls the method of that name on every script of this object that has one.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray())
				received |= HostLoop.Call(m, methodName, value);
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CloneTree(original, null, map);
			copy.name = original.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			if (original.active)
				copy.SetActive(true);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(original.name, original.transform.GetType());
			copy.active = false;
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.CopyLocal(original.transform);
			if (!(parent is null))
			{
				copy.transform.parentT = parent;
				parent.children.Add(copy.transform);
				copy.active = original.active;
			}
			foreach (Component c in original.components.Where(c => !(c is Transform)))
				map[c] = copy.Attach(c.GetType());
			foreach (Transform child in original.transform.children)
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		/// <summary>
		/// A script gets its public and [SerializeField] fields, an engine component all of its own;
		/// references into the copied hierarchy point at the copies.
		/// </summary>
		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))))
						f.SetValue(to, Remap(f.GetValue(from), map));
			}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value is Object o)
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		/// <summary>
		/// No script gets OnDestroy in this stub, unlike in Unity.
		/// </summary>
		internal void DestroyNow()
		{
			if (activeInHierarchy)
				Deactivate();
			transform.parentT?.children.Remove(transform);
			transform.parentT = null;
			MarkDestroyed();
		}

		void MarkDestroyed()
		{
			destroyed = true;
			all.Remove(this);
			foreach (Component c in components)
				c.destroyed = true;
			foreach (Transform child in transform.children)
				child.gameObject.MarkDestroyed();
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal double resumeAt;
		internal bool realtime, done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime
	{
		internal readonly float seconds;
		public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// The host's frame loop, the one class here with no counterpart in Unity: it steps time in
	/// frames, tells the scripts of focus and pause, quits and resets.
	/// </summary>
	public static class HostLoop
	{
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public const float DefaultFrame = 1f / 60f;

		/// <summary>Runs frames of the given length until the span has passed.</summary>
		public static void Step(float seconds, float frame = DefaultFrame)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / frame - 1e-4));
			for (int i = 0; i < frames; i++)
				Frame(frame);
		}

		/// <summary>One frame: Start, Update, coroutines, animators, then the destroys of the frame.</summary>
		public static void Frame(float frame = DefaultFrame)
		{
			Time.Advance(frame);
			MonoBehaviour[] scripts = ActiveScripts();
			foreach (MonoBehaviour m in scripts)
				if (!m.started && Running(m))
				{
					m.started = true;
					Call(m, "Start");
				}
			// FixedUpdate and LateUpdate are never called in this stub, unlike in Unity.
			foreach (MonoBehaviour m in scripts)
				if (m.started && Running(m))
					Call(m, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.frame < Time.frameCount && (c.realtime ? Time.realtime : Time.timeAsDouble) >= c.resumeAt - 1e-6)
					Resume(c);
			coroutines.RemoveAll(c => c.done);
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
				if (a.enabled && a.gameObject.activeInHierarchy)
					a.Tick(Time.deltaTime);
			FlushDestroyed();
			Input.EndFrame();
		}

		public static void Focus(bool focused) { Broadcast("OnApplicationFocus", focused); }

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static void Quit() { Application.RaiseQuitting(); }

		/// <summary>Feeds the first mouse button or touch for the next frame.</summary>
		public static void Press(Vector3 position) { Input.mousePosition = position; Input.down = true; }

		public static void Release(Vector3 position) { Input.mousePosition = position; Input.up = true; }

		public static void KeyUp(KeyCode key) { Input.keysUp.Add(key); }

		/// <summary>
		/// Destroys every object and puts all static state back to where the first reset found it,
		/// as the engine's domain reload does, so that each run starts clean. Call it before the
		/// first scene too.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.all)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			GameObject.all.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			if (startState.Count == 0)
			{
				Assembly engine = typeof(Object).Assembly;
				Type[] types = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => a == engine || a.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name))
					.SelectMany(a => a.GetTypes())
					.Where(t => !t.IsGenericTypeDefinition && !t.IsInterface).ToArray();
				foreach (Type t in types)
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (Type t in types)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
							startState[f] = Fresh(f.GetValue(null));
			}
			foreach (KeyValuePair<FieldInfo, object> field in startState)
				field.Key.SetValue(null, Fresh(field.Value));
		}

		static readonly Dictionary<FieldInfo, object> startState = new Dictionary<FieldInfo, object>();

		/// <summary>A copy of an array or a collection, so that the start state is never changed.</summary>
		static object Fresh(object value)
		{
			if (value is Array array)
				return array.Clone();
			if (!(value is IEnumerable items) || !value.GetType().IsGenericType)
				return value;
			object copy = Activator.CreateInstance(value.GetType());
			if (value is IDictionary map)
				foreach (DictionaryEntry entry in map)
					((IDictionary)copy).Add(entry.Key, entry.Value);
			else
			{
				MethodInfo add = value.GetType().GetMethod("Add");
				foreach (object item in items)
					add.Invoke(copy, new[] { item });
			}
			return copy;
		}

		static void Broadcast(string method, bool value)
		{
			foreach (MonoBehaviour m in ActiveScripts())
				if (Running(m))
					Call(m, method, value);
		}

		static MonoBehaviour[] ActiveScripts()
		{
			return Object.FindObjectsOfType<MonoBehaviour>();
		}

		static bool Running(MonoBehaviour m)
		{
			return !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;
		}

		static void FlushDestroyed()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					if (o is GameObject go)
						go.DestroyNow();
					else if (o is Component c && !c.destroyed)
					{
						if (c is MonoBehaviour m && m.awoken && m.enabled && c.gameObject.activeInHierarchy)
							Call(m, "OnDisable");
						c.gameObject.components.Remove(c);
						c.destroyed = true;
					}
					else
						o.destroyed = true;
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			if (!c.routine.MoveNext())
			{
				c.done = true;
				return;
			}
			c.frame = Time.frameCount;
			c.realtime = c.routine.Current is WaitForSecondsRealtime;
			// Any other yield, a nested coroutine included, resumes on the next frame. Unity waits
			// for a yielded coroutine to finish.
			if (c.routine.Current is WaitForSeconds w)
				c.resumeAt = Time.timeAsDouble + w.seconds;
			else if (c.routine.Current is WaitForSecondsRealtime r)
				c.resumeAt = Time.realtime + r.seconds;
			else
				c.resumeAt = double.NegativeInfinity;
		}

		/// <summary>Calls a script's method of that name, whatever its access; false when it has none.</summary>
		internal static bool Call(MonoBehaviour target, string name, object value = null)
		{
			MethodInfo method = Find(target.GetType(), name);
			if (method == null)
				return false;
			try
			{
				method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}
	}

	public static class Time
	{
		static double now, real;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get { return (float)now; } }
		public static int frameCount { get; private set; }
		internal static double timeAsDouble { get { return now; } }
		internal static double realtime { get { return real; } }

		internal static void Advance(float frame)
		{
			frameCount++;
			unscaledDeltaTime = frame;
			deltaTime = frame * timeScale;
			now += deltaTime;
			real += frame;
		}
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		internal static bool down, up;
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }

		/// <summary>
		/// Buttons other than 0 are never pressed in this stub. Unity also reports the right and
		/// middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		internal static void EndFrame()
		{
			down = up = false;
			keysUp.Clear();
		}
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>Set by the host.</summary>
		public static string persistentDataPath { get; set; }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static event Action quitting;

		internal static void RaiseQuitting() { quitting?.Invoke(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }

		/// <summary>The max is excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }

		/// <summary>The max is included.</summary>
		public static float Range(float min, float max) { return min + (float)(random.Next() / (double)(int.MaxValue - 1)) * (max - min); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}
}
