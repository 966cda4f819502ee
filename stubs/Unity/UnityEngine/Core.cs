// Stand-in for the Unity engine (UnityEngine): objects, components and behaviours, run frame by frame
// by PlayerLoop (the part the Unity player plays).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public string name;

		/// <summary>After Destroy the object compares equal to null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>A game object goes with its components and children; it leaves the scene at the frame's end.</summary>
		public static void Destroy(Object obj) {
			if ((object)obj == null || obj.destroyed) return;
			obj.destroyed = true;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Component c in go.components) c.destroyed = true;
				foreach (GameObject child in GameObject.all.Where(g => g.transform.parent == go.transform).ToList()) Destroy(child);
			}
			PlayerLoop.destroyedThisFrame.Add(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Component {
			return GameObject.all.Where(g => !g.destroyed).SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToArray();
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name = "New Game Object") {
			this.name = name;
			// Every game object gets a RectTransform here, whereas in Unity a new game object has
			// a plain Transform.
			transform = new RectTransform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		/// <summary>Adds the component and calls its Awake at once.</summary>
		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour) PlayerLoop.started.Add((MonoBehaviour)(Component)c);
			PlayerLoop.Send(c, "Awake");
			return c;
		}

		public T GetComponent<T>() where T : class {
			return components.FirstOrDefault(c => c is T && !c.destroyed) as T;
		}

		public static GameObject Find(string name) {
			return all.FirstOrDefault(g => !g.destroyed && g.name == name);
		}

		/// <summary>Calls the method of that name on every component that has one.</summary>
		public void SendMessage(string methodName, object value = null) {
			// A method that no component has is passed over silently here. By default, Unity's
			// SendMessage logs an error when nothing receives it.
			foreach (Component c in components.ToList()) PlayerLoop.Send(c, methodName, value);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;
		/// <summary>
		/// Setting parent neither moves a child with it nor makes position relative, unlike Unity's
		/// world position. Only Destroy reads parent here.
		/// </summary>
		public Transform parent;
		/// <summary>
		/// Always (0, 0, 1) here, whatever the rotation; in Unity, forward turns with the rotation.
		/// </summary>
		public Vector3 forward { get { return Vector3.forward; } }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>Runs the first step at once; the rest resume frame by frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine co = new Coroutine(this, routine);
			co.Step();
			if (!co.done) PlayerLoop.coroutines.Add(co);
			return co;
		}

		public void StopCoroutine(Coroutine co) {
			if (co != null) co.done = true;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		private float waited;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		/// <summary>Whether what the coroutine yielded lets it go on in this frame.</summary>
		internal bool Ready() {
			object y = routine.Current;
			WaitForSeconds ws = y as WaitForSeconds;
			if (ws != null) { waited += Time.deltaTime; return waited + 1e-4f >= ws.seconds; }
			WaitForSecondsRealtime wr = y as WaitForSecondsRealtime;
			if (wr != null) { waited += Time.unscaledDeltaTime; return waited + 1e-4f >= wr.seconds; }
			CustomYieldInstruction cy = y as CustomYieldInstruction;
			if (cy != null) return !cy.keepWaiting;
			Coroutine inner = y as Coroutine;
			if (inner != null) return inner.done;
			return true;
		}

		internal void Step() {
			waited = 0;
			if (done) return;
			if (!routine.MoveNext()) done = true;
		}
	}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction {
		internal float seconds;
		public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
		/// <summary>
		/// Always false here, whereas Unity waits out the real-time seconds. Coroutine.Ready keeps
		/// the wait instead, because it checks this type before it checks custom instructions.
		/// </summary>
		public override bool keepWaiting { get { return false; } }
	}

	public class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	/// <summary>
	/// The Unity player's loop, driven by the host program: a frame sets its input, starts new
	/// behaviours, updates every live one in creation order, resumes coroutines and lets destroyed
	/// objects go.
	/// </summary>
	public static class PlayerLoop {
		internal static List<MonoBehaviour> started = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroyedThisFrame = new List<Object>();

		public static void Frame(bool touching, float x, float y) {
			if (WWW.inFlight > 0) System.Threading.Thread.Sleep(1000 / 30);
			Input.SetTouch(touching, new Vector3(x, y, 0));
			// Each frame counts as exactly 1/30 s times timeScale, whatever real time passes;
			// Unity measures the real frame time.
			Time.deltaTime = Time.timeScale / 30f;
			foreach (MonoBehaviour b in started.ToList()) {
				started.Remove(b);
				if (b.destroyed) continue;
				behaviours.Add(b);
				Send(b, "Start");
			}
			foreach (MonoBehaviour b in behaviours.ToList()) {
				if (!b.destroyed && b.enabled) Send(b, "Update");
			}
			foreach (Coroutine co in coroutines.ToList()) {
				if (co.owner.destroyed) co.done = true;
				if (!co.done && co.Ready()) co.Step();
			}
			coroutines.RemoveAll(co => co.done);
			foreach (Object o in destroyedThisFrame) {
				GameObject go = o as GameObject;
				if (go != null) GameObject.all.Remove(go);
				MonoBehaviour mb = o as MonoBehaviour;
				if (mb != null) behaviours.Remove(mb);
			}
			behaviours.RemoveAll(b => b.destroyed);
			destroyedThisFrame.Clear();
		}

		/// <summary>Sends OnApplicationPause or OnApplicationQuit to every live behaviour.</summary>
		public static void Broadcast(string message, object value = null) {
			foreach (MonoBehaviour b in behaviours.Concat(started).ToList()) {
				if (!b.destroyed) Send(b, message, value);
			}
		}

		internal static void Send(Component c, string methodName, object value = null) {
			MethodInfo[] ms = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == methodName).ToArray();
			// A one-argument method takes the value; Awake, Start and Update take none.
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1));
			if (m == null && value == null && methodName != "Awake" && methodName != "Start" && methodName != "Update")
				m = ms.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m == null) return;
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
