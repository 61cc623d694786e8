// A plain stand-in for the Unity engine: only the members that src/, example/ and tests/ call, and Loop, the
// host's frame loop (not a Unity API). It draws nothing, plays no sound and has no real physics: colliders are
// circles, and triggers are found by their overlap once a frame.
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
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Destroys at once, children too, and takes only a GameObject; Unity's Destroy waits until
		/// after the current Update loop and accepts any Object.
		/// </summary>
		public static void Destroy(GameObject go)
		{
			go.transform.SetParent(null);
			go.Kill();
		}

		public static Object FindObjectOfType(Type type) => Loop.Live<Component>().FirstOrDefault(type.IsInstanceOfType);
		public static T[] FindObjectsOfType<T>() where T : Component => Loop.Live<T>().ToArray();

		// Clones the whole tree as a new root; references into the tree point at the clones.
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = root.Clone(null, map);
			copy.transform.localPosition = root.transform.position;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
						object value = field.GetValue(pair.Key);
						// Only public fields are copied, and a value that is not an Object, such
						// as a List, is the same instance in clone and original; Unity copies
						// serialized fields, private [SerializeField] ones too, and gives the
						// clone its own lists.
						field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object clone) ? clone : value);
					}
			foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy))
				Loop.Awake(b);
			return (T)map[original];
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool active = true;
		public int layer;
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Loop.objects.Add(this);
		}

		/// <summary>
		/// Awake waits for the next Loop.Step here, unlike Unity, which calls it inside
		/// AddComponent on an active object.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
		public void SetActive(bool value) => active = value;
		public bool activeSelf => active;
		internal bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		public static GameObject Find(string name) => Loop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		internal void Kill()
		{
			foreach (Transform child in transform)
				child.gameObject.Kill();
			destroyed = true;
			components.ForEach(c => c.destroyed = true);
			Loop.objects.Remove(this);
		}

		internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
		{
			// The clone keeps the original's name; Unity appends "(Clone)".
			GameObject copy = new GameObject(name) { layer = layer, active = active };
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			map[this] = copy;
			map[transform] = copy.transform;
			foreach (Component c in components.Where(c => !(c is Transform))) {
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in transform)
				child.gameObject.Clone(copy.transform, map);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
	}

	public class Transform : Component, IEnumerable
	{
		Transform m_parent;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		/// <summary>
		/// World position is the parents' local positions summed, ignoring their scale and
		/// rotation, which Unity applies.
		/// </summary>
		public Vector3 position {
			get => m_parent is null ? localPosition : m_parent.position + localPosition;
			set => localPosition = m_parent is null ? value : value - m_parent.position;
		}

		public Transform parent { get => m_parent; set => SetParent(value); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			m_parent?.children.Remove(this);
			m_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
				position = world;
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) => Loop.Resume(this, routine);
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class ExecuteInEditMode : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0);
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
		public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		/// <summary>
		/// Prints only x and y with one decimal; Unity's string includes z.
		/// </summary>
		public override string ToString() => $"({x:0.0}, {y:0.0})";
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public static float Min(float a, float b) => a < b ? a : b;
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		internal static bool held, down, up;
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// The button number is ignored, so every button reads as the one mouse the host drives.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => down;
		public static bool GetMouseButton(int button) => held;
		public static bool GetMouseButtonUp(int button) => up;
	}

	// Screen and world are the same.
	public class Camera
	{
		/// <summary>
		/// Always present here; Unity's Camera.main looks up an enabled camera tagged MainCamera
		/// and is null when there is none.
		/// </summary>
		public static Camera main = new Camera();
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public static class LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };
		/// <summary>
		/// An unknown name gets a new layer, the first 8 and the next 9, where Unity returns -1.
		/// </summary>
		public static int NameToLayer(string name) => layers.TryGetValue(name, out int layer) ? layer : layers[name] = layers.Count + 7;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public virtual bool OverlapPoint(Vector2 point) => false;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		/// <summary>
		/// Ignores the object's scale and has no offset; Unity scales the radius with the transform
		/// and adds the collider's offset.
		/// </summary>
		public override bool OverlapPoint(Vector2 point) => Vector3.Distance(new Vector3(point.x, point.y), transform.position) <= radius;
	}

	public static class Physics2D
	{
		internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		public static void IgnoreLayerCollision(int a, int b) { ignored.Add((a, b)); ignored.Add((b, a)); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) =>
			Loop.Live<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.OverlapPoint(point)).ToArray();
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) => OverlapPointAll(point, layerMask).FirstOrDefault();
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
	}

	public class Animator : Behaviour
	{
		public void SetTrigger(string name) { } // no animation is played here
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, as clips have no length here; in Unity it turns false
		/// when a non-looping clip ends.
		/// </summary>
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}

	public static class Resources
	{
		// A clip named after the path when a file Resources/<path>.* lies beside the program.
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			return Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length > 0 ? new AudioClip { name = path } : null;
		}
	}

	// The host's frame loop: messages, coroutines, tweens and triggers, with the mouse that the host sets.
	public static class Loop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, float wait)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		public static Vector3 mouse;
		public static bool mouseHeld;

		internal static List<T> Live<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

		static void Send(MonoBehaviour b, string message, params object[] args) =>
			b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);

		internal static void Awake(MonoBehaviour b)
		{
			b.awoken = true;
			Send(b, "Awake");
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((owner, routine, (routine.Current as WaitForSeconds)?.seconds ?? 0));
		}

		static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Input.mousePosition = mouse;
			Input.down = mouseHeld && !Input.held;
			Input.up = !mouseHeld && Input.held;
			Input.held = mouseHeld;
			List<MonoBehaviour> behaviours = Live<MonoBehaviour>();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken))
				Awake(b);
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started && Runs(b))) {
				b.started = true;
				Send(b, "Start");
			}
			Triggers();
			foreach (MonoBehaviour b in behaviours.Where(b => b.started && Runs(b)))
				Send(b, "Update");
			foreach (var r in routines.ToList()) {
				routines.Remove(r);
				// Only a destroyed owner ends its coroutines here; Unity also stops them when the
				// owner's GameObject is deactivated.
				if (r.owner.destroyed)
					continue;
				if (r.wait > deltaTime)
					routines.Add((r.owner, r.routine, r.wait - deltaTime));
				else
					Resume(r.owner, r.routine);
			}
			DG.Tweening.DOTween.Update(deltaTime);
		}

		// A trigger that starts or stops overlapping another collider sends the message to both objects.
		static void Triggers()
		{
			List<CircleCollider2D> cols = Live<CircleCollider2D>().Where(c => c.enabled).ToList();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
					if ((cols[i].isTrigger || cols[j].isTrigger) && !Physics2D.ignored.Contains((cols[i].gameObject.layer, cols[j].gameObject.layer))
						&& Vector3.Distance(cols[i].transform.position, cols[j].transform.position) < cols[i].radius + cols[j].radius)
						now.Add((cols[i], cols[j]));
			foreach ((Collider2D a, Collider2D b) in now.Except(touching)) {
				Tell(a, "OnTriggerEnter2D", b);
				Tell(b, "OnTriggerEnter2D", a);
			}
			foreach ((Collider2D a, Collider2D b) in touching.Except(now)) {
				Tell(a, "OnTriggerExit2D", b);
				Tell(b, "OnTriggerExit2D", a);
			}
			touching = now;
		}

		static void Tell(Collider2D to, string message, Collider2D other)
		{
			foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToList())
				Send(b, message, other);
		}

		// Destroys the whole scene, for the next test.
		public static void Clear()
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent is null).ToList())
				Object.Destroy(g);
			routines.Clear();
			touching.Clear();
			mouseHeld = Input.held = false;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
