// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour and MonoBehaviour, with
// the destroyed-is-null semantics, Instantiate and the scene the player loop (StandIn) runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public class Object
	{
		static int s_NextID;
		readonly int m_ID = ++s_NextID;
		internal bool m_Destroyed;
		public virtual string name { get; set; } = "";

		public int GetInstanceID() { return m_ID; }
		public override int GetHashCode() { return m_ID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o)
		{
			return o == null ? IsNull(this) : o is Object && this == (Object)o;
		}

		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>A copy of an asset (mesh, material, texture); GameObjects and components are cloned by Instantiate.</summary>
		internal virtual Object CloneAsset()
		{
			return (Object)MemberwiseClone();
		}

		internal void ResetIdentity(Object copy)
		{
			typeof(Object).GetField("m_ID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++s_NextID);
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject)
			{
				return Scene.CloneGameObject((GameObject)original, null);
			}
			if (original is Component)
			{
				Component c = (Component)original;
				GameObject copy = Scene.CloneGameObject(c.gameObject, null);
				return copy.GetComponents(c.GetType())[Array.IndexOf(c.gameObject.GetComponents(c.GetType()), c)];
			}
			Object asset = Assets.Copy(original);
			asset.m_Destroyed = false;
			asset.name = original.name + "(Clone)";
			return asset;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			GameObject copy = Scene.CloneGameObject(source, t =>
			{
				t.position = position;
				t.rotation = rotation;
			});
			if (original is Component)
			{
				return copy.GetComponents(original.GetType())[Array.IndexOf(source.GetComponents(original.GetType()), original)];
			}
			return copy;
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				Scene.s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { Scene.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored in this stub; Unity refuses to destroy an
		/// asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Scene.DestroyNow(obj); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Scene.s_Objects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				typed.SetValue(found[i], i);
			}
			return (Object[])typed;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		bool m_ActiveSelf = true;
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			Scene.s_Objects.Add(this);
			transform = (Transform)AddComponent(typeof(Transform));
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(bool bare)
		{
			Scene.s_Objects.Add(this);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && !m_Destroyed && (transform == null || transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			m_ActiveSelf = value;
			if (value && activeInHierarchy)
			{
				Scene.AwakeHierarchy(this);
			}
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			m_Components.Add(c);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null)
				{
					AddComponent(req.m_Type0);
				}
			}
			if (activeInHierarchy)
			{
				Scene.Awake(c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the MonoBehaviour class of that name, from any loaded assembly.</summary>
		public Component AddComponent(string className)
		{
			Type type = Scene.FindType(className);
			if (type == null)
			{
				Debug.LogError("No component class named " + className + " to add.");
				return null;
			}
			return AddComponent(type);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type)
		{
			return Typed(type, m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed));
		}


		internal static Component[] Typed(Type type, IEnumerable<Component> items)
		{
			Component[] list = items.ToArray();
			Array typed = Array.CreateInstance(type, list.Length);
			Array.Copy(list, typed, list.Length);
			return (Component[])typed;
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_Destroyed)
				{
					received |= Scene.Call(c, methodName, value, true);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("No script on " + name + " takes the message " + methodName + ".");
			}
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				// The options argument is ignored in this stub, so a missing receiver is never
				// reported; Unity logs an error under RequireReceiver when no object up the chain
				// takes the message.
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		public static GameObject Find(string name)
		{
			// Only the exact name is compared in this stub; Unity reads a name containing '/' as a
			// path through the hierarchy.
			return Scene.s_Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}

		public static GameObject FindWithTag(string tag)
		{
			// A tag that is not defined just finds nothing in this stub; Unity throws a
			// UnityException for it.
			return Scene.s_Objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Scene.s_Objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }
	}

	public class Component : Object
	{
		GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			internal set { m_GameObject = value; }
		}

		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }

		public AudioSource audio { get { return m_GameObject.audio; } }
		public ParticleEmitter particleEmitter { get { return m_GameObject.particleEmitter; } }
		public Light light { get { return m_GameObject.light; } }
		public Camera camera { get { return m_GameObject.camera; } }
		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
		public GUITexture guiTexture { get { return m_GameObject.guiTexture; } }
		public ConstantForce constantForce { get { return m_GameObject.constantForce; } }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		public bool useGUILayout = true;

		public void Invoke(string methodName, float time)
		{
			Scene.s_Invokes.Add(new Scene.PendingInvoke { target = this, method = methodName, time = Time.time + time });
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Scene.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return Scene.StartCoroutine(this, routine);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>A running coroutine, resumed by the player loop.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingFor;
		internal int yieldFrame;
		internal float resumeTime;
		internal bool done;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

}
