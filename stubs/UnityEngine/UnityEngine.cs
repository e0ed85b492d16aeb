// A stand-in for the Unity engine, written from what src/Assets calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector2(float x, float y) {
	public float x = x, y = y;
	public static readonly Vector2 zero;
}

public struct Vector3(float x, float y, float z) {
	public float x = x, y = y, z = z;
	public static readonly Vector3 up = new(0, 1, 0), down = new(0, -1, 0), forward = new(0, 0, 1), back = new(0, 0, -1), left = new(-1, 0, 0);
	public static Vector3 operator +(Vector3 a, Vector3 b) => N.Vector3.Add(a, b);
	public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
	public static Vector3 operator /(Vector3 a, float d) => (N.Vector3)a / d;
	public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
	public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
	public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
	public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
	public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Quaternion(N.Quaternion q) {
	N.Quaternion q = q;
	const float Deg = MathF.PI / 180;
	public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
	public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);
	public static Quaternion AngleAxis(float angle, Vector3 axis) => new(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle * Deg));
	public static Quaternion Euler(float x, float y, float z) => new(N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
	public Vector3 eulerAngles {
		get {
			Vector3 f = this * Vector3.forward;
			return new(Degrees(MathF.Asin(Math.Clamp(-f.y, -1, 1))), Degrees(MathF.Atan2(f.x, f.z)), Degrees(MathF.Atan2(-(this * Vector3.left).y, (this * Vector3.up).y)));
		}
	}
	static float Degrees(float radians) => (radians / Deg + 360) % 360;
}

public struct Color { public static Color white, red; }

public struct Bounds { public Vector3 size; }

public struct Touch { public Vector2 position; }

public enum KeyCode { Escape }

public static class Mathf {
	public static float Abs(float f) => MathF.Abs(f);
	public static float Pow(float f, float p) => MathF.Pow(f, p);
}

public static class Random {
	public static float value => System.Random.Shared.NextSingle();
}

public static class Time {
	public static float deltaTime, timeSinceLevelLoad;
}

public static class Input {
	public static Touch[] touches = [];
	public static KeyCode[] keysHeld = [];
	public static int touchCount => touches.Length;
	public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
}

public static class Screen {
	/// <summary>
	/// Fixed at 800 by 600 here, while in Unity these report the actual screen or window size.
	/// </summary>
	public static int width = 800, height = 600;
}

public static class Application {
	public static bool quitCalled;
	/// <summary>
	/// Only sets a flag that Game.Main checks, where Unity's Quit closes the player.
	/// </summary>
	public static void Quit() => quitCalled = true;
}

public static class Debug {
	public static void Log(object message) => Console.WriteLine(message);
	/// <summary>
	/// Draws nothing here, unlike Unity's debug line in the Scene view.
	/// </summary>
	public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
}

public static class Resources {
	/// <summary>
	/// Looks only for a .wav file in a Resources folder beside the executable and returns an
	/// AudioClip or null, while Unity loads any asset type from its Resources folders.
	/// </summary>
	public static Object Load(string path) =>
		File.Exists(AppContext.BaseDirectory + "Resources/" + path + ".wav") ? new AudioClip { name = Path.GetFileName(path) } : null;
}

public class WaitForSeconds(float seconds) {
	internal float seconds = seconds;
}

public class Object {
	public string name;
	internal bool alive = true;

	public static implicit operator bool(Object o) => o is not null && o.alive;
	public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
	public static bool operator !=(Object a, Object b) => !(a == b);

	internal Object Copy() => (Object)MemberwiseClone();

	public static GameObject Instantiate(GameObject original) => original.Clone(null);

	public static void Destroy(Object obj) => Engine.doomed.Add(obj);

	internal static void End(Object obj) {
		obj.alive = false;
		if (obj is GameObject g) {
			g.components.ForEach(c => c.alive = false);
			g.transform.children.ForEach(c => End(c.gameObject));
			Engine.objects.Remove(g);
		}
	}
}

public class GameObject : Object {
	public string tag = "Untagged";
	public Transform transform;
	internal List<Component> components = [];
	public bool activeSelf = true;

	public GameObject(string name) {
		this.name = name;
		AddComponent<Transform>();
		Engine.objects.Add(this);
	}

	public T AddComponent<T>() where T : Component, new() {
		var c = new T { gameObject = this };
		if (c is Transform t) {
			components.Remove(transform);
			transform = t;
		}
		components.Add(c);
		return c;
	}

	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

	/// <summary>
	/// Only this object's own flag matters, because Engine.Live checks each object's activeSelf
	/// alone; unlike Unity, hiding a parent does not stop its children, and no OnEnable or
	/// OnDisable is sent.
	/// </summary>
	public void SetActive(bool value) => activeSelf = value;

	internal GameObject Clone(Transform parent) {
		var g = (GameObject)Copy();
		g.components = components.Select(c => (Component)c.Copy()).ToList();
		g.components.ForEach(c => (c.gameObject, c.born) = (g, Time.timeSinceLevelLoad));
		g.transform = g.GetComponent<Transform>();
		g.transform.children = [];
		g.transform.SetParent(parent);
		transform.children.ForEach(c => c.gameObject.Clone(g.transform));
		Engine.objects.Add(g);
		return g;
	}
}

public class Component : Object {
	public GameObject gameObject;
	internal float born = Time.timeSinceLevelLoad;
	public Transform transform => gameObject.transform;
	public string tag => gameObject.tag;
	public T GetComponent<T>() => gameObject.GetComponent<T>();
}

// Flat: positions and rotations are world ones.
public class Transform : Component {
	public Vector3 position;
	public Quaternion rotation = new(N.Quaternion.Identity), localRotation = new(N.Quaternion.Identity);
	internal Transform parent;
	internal List<Transform> children = [];

	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
	public void Translate(Vector3 translation) => position += rotation * translation;
	public void Rotate(Vector3 axis, float angle) => rotation *= Quaternion.AngleAxis(angle, axis);
	public void Rotate(float x, float y, float z) => rotation *= Quaternion.Euler(x, y, z);
	public void DetachChildren() => children.ToList().ForEach(c => c.SetParent(null));

	public void SetParent(Transform p) {
		parent?.children.Remove(this);
		parent = p;
		p?.children.Add(this);
	}
}

public class RectTransform : Transform { }

public class MonoBehaviour : Component {
	internal bool started;

	public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
	public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);

	internal void Send(string message, params object[] args) {
		if (gameObject.activeSelf)
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
	}
}

public class Collider : Component { public bool isTrigger; }

public class BoxCollider : Collider {
	public Vector3 size = new(1, 1, 1), center;

	/// <summary>
	/// Boxes are compared axis-aligned, ignoring rotation and scale, unlike Unity's oriented
	/// colliders.
	/// </summary>
	internal bool Overlaps(BoxCollider o) =>
		N.Vector3.LessThanAll(N.Vector3.Abs(N.Vector3.Subtract(transform.position + center, o.transform.position + o.center)), (size + o.size) / 2);
}

public class Collision { }

public class MeshRenderer : Component {
	public Bounds bounds;
}

public class ParticleSystem : Component {
	public float duration;
	public bool IsAlive() => Time.timeSinceLevelLoad < born + duration;
}

public class AudioClip : Object { }

public class AudioSource : Component {
	public float volume, pitch;
	/// <summary>
	/// Prints the clip name instead of playing sound.
	/// </summary>
	public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
}

// The engine's frame loop.
public static class Engine {
	public static List<GameObject> objects = [];
	internal static List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = [];
	static HashSet<(BoxCollider, BoxCollider)> touching = [];
	internal static List<Object> doomed = [];

	public static GameObject Prefab(GameObject g) {
		objects.Remove(g);
		return g;
	}

	public static void Load(string scene) {
		objects.ToList().ForEach(Object.End);
		Time.timeSinceLevelLoad = 0;
		SceneManager.scenes[scene]();
	}

	/// <summary>
	/// The order differs from Unity, where physics triggers run before Update and WaitForSeconds
	/// coroutines resume before LateUpdate; here triggers follow Update and coroutines follow
	/// LateUpdate.
	/// </summary>
	public static void Frame(float deltaTime) {
		Time.deltaTime = deltaTime;
		Time.timeSinceLevelLoad += deltaTime;
		var live = Live<MonoBehaviour>();
		foreach (var b in live.Where(b => !b.started)) {
			b.started = true;
			b.Send("Start");
		}
		live.ForEach(b => b.Send("Update"));
		Triggers();
		live.ForEach(b => b.Send("LateUpdate"));
		var due = routines;
		routines = [];
		foreach (var r in due)
			if (r.until > Time.timeSinceLevelLoad) routines.Add(r);
			else if (r.owner) Step(r.owner, r.routine);
		doomed.ForEach(Object.End);
		doomed.Clear();
		if (SceneManager.loading is string s) {
			SceneManager.loading = null;
			Load(s);
		}
	}

	internal static void Step(MonoBehaviour owner, IEnumerator routine) {
		if (routine.MoveNext())
			routines.Add((owner, routine, Time.timeSinceLevelLoad + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
	}

	static List<T> Live<T>() => objects.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<T>()).ToList();

	/// <summary>
	/// Unlike Unity, no Rigidbody is needed for trigger events, and OnTriggerExit is never sent.
	/// </summary>
	static void Triggers() {
		var all = Live<BoxCollider>();
		var now = all.SelectMany((a, i) => all.Skip(i + 1).Where(b => (a.isTrigger || b.isTrigger) && a.Overlaps(b)).Select(b => (a, b))).ToHashSet();
		foreach (var (a, b) in now) {
			if (!touching.Contains((a, b)))
				Send(a, b, "OnTriggerEnter");
			Send(a, b, "OnTriggerStay");
		}
		touching = now;
	}

	static void Send(Collider a, Collider b, string message) {
		foreach (var (self, other) in new[] { (a, b), (b, a) })
			self.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send(message, other));
	}
}
