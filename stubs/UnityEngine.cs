// Stand-in for the Unity engine (UnityEngine), which cannot be had here: the objects, messages,
// coroutines and frame loop that the scripts use, a flat ground and no renderer. Engine is the host's
// side of it: a fresh launch and one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Object, this one does not override == or bool, so a destroyed object still
	/// compares unequal to null; only GameObject.destroyed and activeInHierarchy show that it is
	/// gone.
	/// </summary>
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Carried out at the end of the frame, or once t seconds of scaled time have passed.
		/// </summary>
		public static void Destroy(Object obj, float t = 0)
		{
			// Only GameObjects can be destroyed here: a component passed in fails the cast, where
			// Unity's Destroy removes just that component.
			Engine.pending.Add(((GameObject)obj, Time.time + t));
		}

		public static Object Instantiate(Object original)
		{
			Transform t = ((GameObject)original).transform;
			return Instantiate(original, t.position, t.rotation);
		}

		/// <summary>
		/// Copies the whole hierarchy; references into it point at the copies. Scripts keep their public
		/// fields, as Unity serializes them; the copy is active and awake at once.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Engine.Copy((GameObject)original, null, map);
			// Only public fields of scripts are copied, so a private [SerializeField] field, which
			// Unity copies, starts at its default in the clone.
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
						foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (f.IsPublic || !(pair.Key is MonoBehaviour))
								f.SetValue(pair.Value, Engine.Remap(f.GetValue(pair.Key), map));
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.active = false;
			copy.SetActive(true);
			return copy;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in Engine.objects)
				if (g.activeInHierarchy)
					found.AddRange(type == typeof(GameObject) ? new Object[] { g } : g.components.Where(type.IsInstanceOfType));
			Array result = Array.CreateInstance(type, found.Count);
			Array.Copy(found.ToArray(), result, found.Count);
			return (Object[])result;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool destroyed;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// The first activation wakes the scripts (Start follows in the frame loop); deactivation sends
		/// OnDisable.
		/// </summary>
		public void SetActive(bool value)
		{
			if (value == active)
				return;
			bool was = activeInHierarchy;
			active = value;
			// No OnEnable is sent, where Unity sends it each time a script becomes active; only
			// the first activation wakes anything.
			foreach (MonoBehaviour b in Tree().ToArray())
			{
				if (activeInHierarchy && !b.awoken)
					Engine.Wake(b);
				else if (was && b.awoken)
					Engine.Call(b, "OnDisable");
			}
		}

		// The scripts of this object and of its active children.
		internal IEnumerable<MonoBehaviour> Tree()
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				yield return b;
			foreach (Transform c in transform.children.ToArray())
				if (c.gameObject.active)
					foreach (MonoBehaviour b in c.gameObject.Tree())
						yield return b;
		}

		internal void DestroyNow()
		{
			if (destroyed)
				return;
			if (activeInHierarchy)
				foreach (MonoBehaviour b in Tree().Where(b => b.awoken).ToArray())
				{
					Engine.Call(b, "OnDisable");
					Engine.Call(b, "OnDestroy");
				}
			transform.parent = null;
			Remove();
		}

		void Remove()
		{
			destroyed = true;
			Engine.objects.Remove(this);
			foreach (Transform c in transform.children)
				c.gameObject.Remove();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			T found = GetComponent<T>();
			foreach (Transform c in transform.children)
				if (found == null && c.gameObject.activeInHierarchy)
					found = c.gameObject.GetComponentInChildren<T>();
			return found;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				received |= Engine.Call(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			return Engine.objects.Find(g => g.activeInHierarchy && g.name == name);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field: turning it off sends no OnDisable and turning it on no OnEnable,
		/// unlike Unity's enabled property; the frame loop just skips a disabled script.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			if (c.Step())
				Engine.coroutines.Add(c);
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal float until;

		// Runs to the next yield; false when the routine is done.
		internal bool Step()
		{
			frame = Time.frameCount;
			if (!routine.MoveNext())
				return false;
			until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			return true;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Transform : Component
	{
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// Set, it keeps the local position and rotation.
		/// </summary>
		public Transform parent
		{
			get => _parent;
			// Unity's parent setter keeps the world position instead, so a child moved under a
			// parent here lands offset by the parent's placement.
			set
			{
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			// localScale is never applied, so a scaled parent does not stretch its children's
			// positions as it does in Unity.
			get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
			set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Transform FindChild(string name) => children.Find(c => c.name == name);
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
		/// <summary>
		/// Unity's InverseTransformVector also undoes scale; this one only rotates.
		/// </summary>
		public Vector3 InverseTransformVector(Vector3 vector) => Quaternion.Inverse(rotation) * vector;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => a * -1;
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public override string ToString() => string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float half = angle * Mathf.Deg2Rad / 2;
			return new Quaternion(axis.x * (float)Math.Sin(half), axis.y * (float)Math.Sin(half), axis.z * (float)Math.Sin(half), (float)Math.Cos(half));
		}

		// Unity's order: z first, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		/// <summary>
		/// Turns forward toward the given direction with no roll, so up is the world's up.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			if (forward.magnitude == 0)
				return identity;
			// The upwards argument is ignored, where Unity's rolls the result toward it.
			return Euler(-(float)Math.Asin(forward.y / forward.magnitude) * Mathf.Rad2Deg, (float)Math.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red => new Color(1, 0, 0);
		public static Color blue => new Color(0, 0, 1);
		public static Color white => new Color(1, 1, 1);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Abs(float f) => Math.Abs(f);
		/// <summary>
		/// Math.Clamp throws when min is above max, where Unity's Mathf.Clamp returns a value.
		/// </summary>
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Clamp01(float value) => Clamp(value, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
	}

	public static class Time
	{
		public static float time, deltaTime, unscaledDeltaTime;
		public static float timeScale = 1;
		public static int frameCount;
	}

	public static class Debug
	{
		// For the host: how many errors were logged.
		public static int errorCount;

		public static void Log(object message) => Console.WriteLine(message);

		public static void LogError(object message)
		{
			errorCount++;
			Console.WriteLine("Error: " + message);
		}
	}

	/// <summary>
	/// Ints and strings; where the host names a file, read from it at first use and written at each
	/// change.
	/// </summary>
	public static class PlayerPrefs
	{
		public static string file;
		internal static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null)
					prefs = file != null && File.Exists(file) ? File.ReadAllLines(file).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
				return prefs;
			}
		}

		static void Save()
		{
			if (file != null)
				File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static string GetString(string key) => Prefs.TryGetValue(key, out string value) ? value : "";
		public static int GetInt(string key) => int.TryParse(GetString(key), out int value) ? value : 0;
		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public class Camera : Behaviour
	{
		public static Camera main => Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// With no clip, isPlaying stays true after Play until Stop, where Unity's turns false once
		/// the clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		// Set by the host.
		public static NetworkReachability internetReachability;
		// For the host: the last URL opened, and whether Quit was called.
		public static string openedURL;
		public static bool quit;

		public static void OpenURL(string url)
		{
			openedURL = url;
			Console.WriteLine("Open URL: " + url);
		}

		public static void Quit()
		{
			foreach (GameObject g in Engine.objects.ToArray())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken))
					Engine.Call(b, "OnApplicationQuit");
			quit = true;
		}
	}

	public enum KeyCode { R, LeftShift }

	/// <summary>
	/// The device's input, set by the host between frames; a key counts as down in the next frame only.
	/// </summary>
	public static class Input
	{
		public static Vector3 acceleration;
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static Dictionary<KeyCode, int> down = new Dictionary<KeyCode, int>();

		/// <summary>
		/// An axis that was never set reads 0, where Unity throws for an axis name its input
		/// manager lacks.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.TryGetValue(key, out int frame) && frame == Time.frameCount;
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (!pressed)
				held.Remove(key);
			else if (held.Add(key))
				down[key] = Time.frameCount + 1;
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Velocity is only stored: nothing here moves the object by it, unlike Unity's physics.
		/// </summary>
		public Vector3 velocity, angularVelocity;
		public float mass = 1;
		public void AddTorque(Vector3 torque) => angularVelocity = angularVelocity + torque * (Time.deltaTime / mass);
	}

	/// <summary>
	/// Unity's base Collider has no radius; here every collider, wheels included, is a sphere of
	/// this radius for trigger tests.
	/// </summary>
	public class Collider : Component
	{
		public bool isTrigger;
		// Its reach: a sphere round the object's position.
		public float radius = 0.5f;
	}

	public class WheelCollider : Collider
	{
		public bool isGrounded => transform.position.y <= radius;
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public static class Physics
	{
		// The only ground is the plane y = 0.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			float t = direction.y < 0 ? origin.y / -direction.y : -1;
			hitInfo = new RaycastHit { point = origin + direction * t };
			return t >= 0 && t * direction.magnitude <= maxDistance;
		}
	}

	public class Renderer : Behaviour
	{
		/// <summary>
		/// Unity's isVisible means seen by some camera; here it is true whenever the renderer is
		/// enabled and its object active.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
	}

	public class Material : Object
	{
		public Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string name, Color color) => colors[name] = color;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1;
		float end = -1;
		public bool isPlaying => Time.time < end;
		public void Play() => end = Time.time + duration;
	}

	public class Sprite : Object { }

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public class Animator : Behaviour
	{
		// The state last played.
		public string state;
		public void Play(string stateName) => state = stateName;
	}

	// Off an Android device there is no Java VM: every call throws, as Unity's does there.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className) => throw new NotSupportedException("No Java VM: not an Android device");
		public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException();
		public T GetStatic<T>(string fieldName) => throw new NotSupportedException();
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<(GameObject obj, float time)> pending = new List<(GameObject, float)>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>
		/// A fresh launch: no objects, time at 0, no input, the plug-ins' state dropped and the prefs read
		/// again. The store's balances stay, as they do on a device.
		/// </summary>
		public static void Reset()
		{
			objects.Clear();
			pending.Clear();
			coroutines.Clear();
			contacts.Clear();
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.frameCount = 0;
			Time.timeScale = 1;
			Input.acceleration = Vector3.zero;
			Input.axes.Clear();
			Input.held.Clear();
			Input.down.Clear();
			Application.internetReachability = NetworkReachability.NotReachable;
			Application.openedURL = null;
			Application.quit = false;
			PlayerPrefs.prefs = null;
			Screen.width = 1920;
			Screen.height = 1080;
			AudioListener.volume = 1;
			Debug.errorCount = 0;
			AdMobAndroid.ready = AdMobAndroid.bannerShown = false;
			AdMobAndroid.interstitialsShown = 0;
			AdMobAndroidManager.interstitialPresentingScreenEvent = AdMobAndroidManager.interstitialDismissingScreenEvent = null;
			Soomla.Store.StoreEvents.OnSoomlaStoreInitialized = null;
			Soomla.Store.StoreEvents.OnItemPurchased = null;
			Soomla.Store.SoomlaStore.marketPays = false;
		}

		/// <summary>
		/// One frame of the given length: time advances, then, in creation order, Awake and Start of what
		/// is new, FixedUpdate (while time runs), Update, the coroutines, LateUpdate, trigger contacts and
		/// the destroys that are due.
		/// </summary>
		public static void Frame(float seconds)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Each(b => !b.awoken, Wake);
			Each(b => b.awoken && b.enabled && !b.started, b => { b.started = true; Call(b, "Start"); });
			// FixedUpdate runs once a frame with the frame's deltaTime, where Unity runs it at a
			// fixed step, zero or several times a frame.
			if (Time.deltaTime > 0)
				Each(b => b.started && b.enabled, b => Call(b, "FixedUpdate"));
			Each(b => b.started && b.enabled, b => Call(b, "Update"));
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.owner.gameObject.activeInHierarchy || (Time.frameCount > c.frame && Time.time >= c.until && !c.Step()))
					coroutines.Remove(c);
			Each(b => b.started && b.enabled, b => Call(b, "LateUpdate"));
			Collider[] colliders = (Collider[])Object.FindObjectsOfType(typeof(Collider));
			// OnTriggerEnter goes only to the trigger's object, needs no Rigidbody and comes after
			// LateUpdate; Unity sends it to both objects in its physics step.
			foreach (Collider trigger in colliders.Where(c => c.isTrigger))
				foreach (Collider other in colliders.Where(c => c.gameObject != trigger.gameObject))
				{
					if (Vector3.Distance(trigger.transform.position, other.transform.position) > trigger.radius + other.radius)
						contacts.Remove((trigger, other));
					else if (contacts.Add((trigger, other)) && trigger.gameObject.activeInHierarchy)
						trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
				}
			foreach ((GameObject obj, float time) p in pending.ToArray())
				if (Time.time >= p.time)
				{
					pending.Remove(p);
					p.obj.DestroyNow();
				}
		}

		static void Each(Func<MonoBehaviour, bool> when, Action<MonoBehaviour> action)
		{
			foreach (GameObject g in objects.ToArray())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
					if (g.activeInHierarchy && when(b))
						action(b);
		}

		internal static void Wake(MonoBehaviour b)
		{
			b.awoken = true;
			Call(b, "Awake");
		}

		/// <summary>
		/// Calls the script's method of that name, if it has one, with the value where it takes one; what
		/// the method throws is logged, as Unity does.
		/// </summary>
		internal static bool Call(MonoBehaviour b, string name, object value = null)
		{
			if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m))
				methods[(b.GetType(), name)] = m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				return false;
			try
			{
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			return true;
		}

		internal static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject c = new GameObject(parent == null ? g.name + "(Clone)" : g.name) { tag = g.tag, active = g.active };
			map[g] = c;
			map[g.transform] = c.transform;
			c.transform.parent = parent;
			c.transform.localPosition = g.transform.localPosition;
			c.transform.localRotation = g.transform.localRotation;
			c.transform.localScale = g.transform.localScale;
			foreach (Component k in g.components.Skip(1))
			{
				Component n = (Component)Activator.CreateInstance(k.GetType(), true);
				n.gameObject = c;
				c.components.Add(n);
				map[k] = n;
			}
			foreach (Transform t in g.transform.children.ToArray())
				Copy(t.gameObject, c.transform, map);
			return c;
		}

		internal static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
				return map.TryGetValue(o, out Object copy) ? copy : o;
			if (!(value is Object[] array))
				return value;
			Object[] copies = (Object[])array.Clone();
			for (int i = 0; i < array.Length; i++)
				copies[i] = (Object)Remap(array[i], map);
			return copies;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Color color = Color.white;
		/// <summary>
		/// Unity clamps fillAmount to 0..1 when it is set; this field takes any value.
		/// </summary>
		public float fillAmount = 1;
		public Sprite sprite;
	}

	public class Button : Behaviour { }
}
