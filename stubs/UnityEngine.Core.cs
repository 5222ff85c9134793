// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform and MonoBehaviour with
// coroutines, plus Engine, the frame loop and scene loader that the engine runs and the example drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool removed;
		internal virtual bool destroyed => removed;

		/// <summary>As in Unity, a destroyed object is false and equals null.</summary>
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => !(a || b) || ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Removed at the end of the frame.</summary>
		public static void Destroy(Object obj) => Engine.toDestroy.Add(obj);
		public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).persistent = true;
		/// <summary>Only prefabs loaded from Resources are copied here.</summary>
		public static T Instantiate<T>(T original) where T : Object => (T)(Object)((GameObject)(Object)original).Clone();
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject copy = (GameObject)(Object)Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return (T)(Object)copy;
		}
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly string prefab;
		internal bool persistent;
		bool active = true;

		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeInHierarchy => active && !removed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		/// <summary>A prefab read from Resources: kept out of the scene, copied by Instantiate.</summary>
		internal GameObject(string name, string prefab) : this(name)
		{
			this.prefab = prefab;
			Engine.objects.Remove(this);
		}

		public void SetActive(bool value) => active = value;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			Engine.Call(component, "Awake");
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default;
			T own = GetComponent<T>();
			return own != null ? own : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

		public void SendMessage(string methodName)
		{
			foreach (Component c in components.ToList()) Engine.Call(c, methodName);
		}

		/// <summary>
		/// A prefab's first line names the root's components; each further line is "childName Component...",
		/// a child whose first component (or the child itself) fills the root component's field of that name.
		/// </summary>
		internal GameObject Clone()
		{
			string[][] lines = prefab.Split('\n').Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(l => l.Length > 0).ToArray();
			var root = new GameObject(name + "(Clone)");
			foreach (string type in lines[0]) root.AddComponent(Engine.TypeNamed(type));
			foreach (string[] line in lines.Skip(1))
			{
				var child = new GameObject(line[0]);
				child.transform.parent = root.transform;
				foreach (string type in line.Skip(1)) child.AddComponent(Engine.TypeNamed(type));
				foreach (Component c in root.components)
				{
					FieldInfo field = c.GetType().GetField(line[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					field?.SetValue(c, field.FieldType == typeof(GameObject) ? child : child.components[1]);
				}
			}
			return root;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		internal override bool destroyed => removed || gameObject.removed;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	/// <summary>Positions follow the parent's position and scale; rotations are kept, not applied.</summary>
	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent
		{
			get => _parent;
			set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
		}

		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
			set
			{
				if (parent == null) { localPosition = value; return; }
				Vector3 d = value - parent.position, s = parent.lossyScale;
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		internal readonly List<Routine> routines = new List<Routine>();

		/// <summary>Runs to the first yield now, then on from each frame once its wait is over.</summary>
		public void StartCoroutine(IEnumerator routine)
		{
			var r = new Routine { body = routine };
			if (r.Next()) routines.Add(r);
		}
		public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName));

		internal class Routine
		{
			public IEnumerator body;
			public float wait;
			public bool Next()
			{
				if (!body.MoveNext()) return false;
				wait = body.Current is WaitForSeconds w ? w.seconds : 0f;
				return true;
			}
			/// <summary>False once the routine has ended.</summary>
			public bool Step(float deltaTime)
			{
				if (body.Current is WWW www && !www.isDone) return true;
				wait -= deltaTime;
				return wait > 0f || Next();
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class HideInInspector : Attribute { }

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message ?? "Null");
	}

	/// <summary>The engine's part: the frame loop, scene loading by name, and the mouse.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static string nextScene;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		/// <summary>Where PlayerPrefs are kept: the PLAYERPREFS_PATH setting, else PlayerPrefs.json here.</summary>
		public static string prefsPath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.json";

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		/// <summary>Destroys every object but those kept with DontDestroyOnLoad, then builds the scene.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject o in objects.Where(o => !o.persistent).ToList()) Remove(o);
			scenes[name]();
			Debug.Log("Scene loaded: " + name);
		}

		/// <summary>One frame: Start for new behaviours, Update, coroutines, then destroys and a requested scene.</summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in behaviours.Where(Running)) Call(b, "Update");
			foreach (MonoBehaviour b in behaviours.Where(Running))
				foreach (MonoBehaviour.Routine r in b.routines.ToList())
					if (!r.Step(deltaTime)) b.routines.Remove(r);
			foreach (Object o in toDestroy.ToList())
			{
				if (o is GameObject go) Remove(go);
				else if (o is Component c) { c.removed = true; c.gameObject.components.Remove(c); }
			}
			toDestroy.Clear();
			Input.up = false;
			if (nextScene != null)
			{
				string name = nextScene;
				nextScene = null;
				LoadScene(name);
			}
		}

		/// <summary>A press and release at this screen point, seen by Input until the end of the next frame.</summary>
		public static void Click(Vector3 screenPosition)
		{
			Input.mousePosition = screenPosition;
			Input.up = true;
		}

		/// <summary>Empties the engine: every object, the queued work, and PlayerPrefs read anew from the path.</summary>
		public static void Reset(string playerPrefsPath)
		{
			foreach (GameObject o in objects.ToList()) Remove(o);
			toDestroy.Clear();
			nextScene = null;
			prefsPath = playerPrefsPath;
			PlayerPrefs.prefs = null;
		}

		static bool Running(MonoBehaviour b) => b && b.gameObject.activeInHierarchy;

		static void Remove(GameObject o)
		{
			o.removed = true;
			objects.Remove(o);
			foreach (Transform child in o.transform.children.ToList()) Remove(child.gameObject);
		}

		internal static object Call(Component target, string method) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
				?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);

		internal static Type TypeNamed(string name) => AppDomain.CurrentDomain.GetAssemblies()
			.Where(a => a == typeof(Engine).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == typeof(Engine).Assembly.GetName().Name))
			.SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
	}
}
