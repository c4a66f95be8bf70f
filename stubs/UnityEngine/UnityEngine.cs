// A plain stand-in for the Unity engine, which hosts the plug-in's scripts and cannot be had here:
// only the members that src/, the example and the tests call. The math is real.
using System;
using System.Collections.Generic;
using System.Reflection;
using N = System.Numerics.Vector3;

namespace UnityEngine {
	public class Object {
		public string name;
		bool destroyed;

		public override string ToString () => name;

		// The stand-in has no frames, so an object is destroyed at once, with a game object's
		// components.
		public static void Destroy (Object obj) {
			obj.destroyed = true;
			(obj as GameObject)?.components.ForEach (component => component.destroyed = true);
		}

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b) => alive (a) ? ReferenceEquals (a, b) : !alive (b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public override bool Equals (object other) => base.Equals (other);
		public override int GetHashCode () => base.GetHashCode ();

		static bool alive (Object obj) => !ReferenceEquals (obj, null) && !obj.destroyed;
	}

	public class Component : Object {
		GameObject owner;
		// As in the engine, a destroyed component can no longer reach its game object.
		public GameObject gameObject {
			get => this != null ? owner : throw new InvalidOperationException ("The " + name + " component has been destroyed.");
			internal set => owner = value;
		}
		public Transform transform => gameObject.transform;

		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
		}

		public void SetActive (bool value) => activeSelf = value;

		// As the engine does, a new component's Awake runs as soon as it is added.
		public Component AddComponent (Type type) {
			Component component = (Component) Activator.CreateInstance (type);
			component.gameObject = this;
			component.name = name;
			components.Add (component);
			call (component, "Awake");
			return component;
		}

		public T AddComponent<T> () where T : Component => (T) AddComponent (typeof (T));

		public Component GetComponent (Type type) => components.Find (type.IsInstanceOfType);

		public T GetComponent<T> () where T : Component => (T) GetComponent (typeof (T));

		public void SendMessage (string methodName) {
			foreach (Component component in components.ToArray ()) {
				call (component, methodName);
			}
		}

		// The engine finds message methods by name, private ones included.
		static void call (Component component, string methodName) {
			component.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (component, null);
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Vector3 TransformPoint (Vector3 point) => position + rotation * N.Multiply (point, localScale);
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class Mesh : Object {
		public Bounds bounds;
	}

	public class Renderer : Component {
		// The world-space box around the eight corners of the mesh's bounds.
		public Bounds bounds {
			get {
				Bounds local = GetComponent<MeshFilter> ().sharedMesh.bounds;
				N min = new N (float.MaxValue), max = -min;
				for (int corner = 0; corner < 8; corner++) {
					N point = transform.TransformPoint (N.Add (local.min, N.Multiply (local.size, new N (corner & 1, corner >> 1 & 1, corner >> 2 & 1))));
					min = N.Min (min, point);
					max = N.Max (max, point);
				}
				return new Bounds ((min + max) / 2, max - min);
			}
		}
	}

	public class Material : Object {
	}

	public class Texture2D : Object {
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 right => new Vector3 (1, 0, 0);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public Vector3 normalized => N.Normalize (this);
		public float magnitude => ((N) this).Length ();

		public static Vector3 operator + (Vector3 a, Vector3 b) => N.Add (a, b);
		public static Vector3 operator - (Vector3 a, Vector3 b) => N.Subtract (a, b);
		public static implicit operator N (Vector3 v) => new N (v.x, v.y, v.z);
		public static implicit operator Vector3 (N v) => new Vector3 (v.X, v.Y, v.Z);

		public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion {
		System.Numerics.Quaternion value;

		public static Quaternion identity => new Quaternion { value = System.Numerics.Quaternion.Identity };

		// Turns (0,0,1) onto forward, with (0,1,0) turned toward upwards.
		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards) {
			N z = N.Normalize (forward), x = N.Normalize (N.Cross (upwards, z)), y = N.Cross (z, x);
			var basis = new System.Numerics.Matrix4x4 (x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
			return new Quaternion { value = System.Numerics.Quaternion.CreateFromRotationMatrix (basis) };
		}

		public static Vector3 operator * (Quaternion rotation, Vector3 point) => N.Transform (point, rotation.value);
	}

	public struct Bounds {
		public Vector3 center, size;

		public Bounds (Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}

		public Vector3 min => N.Subtract (center, N.Multiply (size, 0.5f));
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, OSXPlayer, LinuxPlayer }

	public static class Application {
		public static bool isPlaying = true;
		public static bool runInBackground;
		public static RuntimePlatform platform = OperatingSystem.IsWindows () ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS () ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		// A player's data folder, "<name>_Data", lies in the folder it runs from.
		public static string dataPath = Environment.CurrentDirectory.Replace ('\\', '/') + "/" + AppDomain.CurrentDomain.FriendlyName + "_Data";

		public static void Quit () => isPlaying = false;
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);

		public static void LogWarning (object message) => Console.WriteLine ("Warning: " + message);
	}
}
