// Stand-in for Unity's scene and player loop: the objects, their messages, Invoke, coroutines and
// destruction, driven frame by frame from the host through StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal class PendingInvoke
		{
			internal MonoBehaviour target;
			internal string method;
			internal float time;
		}

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in SafeTypes(a))
				{
					if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					{
						return t;
					}
				}
			}
			return null;
		}

		static Type[] SafeTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null).ToArray();
			}
		}

		internal static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (!s_Methods.TryGetValue(key, out m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
				{
					m = t.GetMethods(Any | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				}
				s_Methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls the named message on a behaviour; a method returning IEnumerator runs as a coroutine.</summary>
		internal static bool Call(Component c, string name, object arg, bool withArg)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null)
			{
				return false;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			object result;
			try
			{
				result = m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			if (result is IEnumerator && c is MonoBehaviour)
			{
				StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			return true;
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake", null, false);
				if (mb.enabled && !mb.m_Destroyed)
				{
					Call(mb, "OnEnable", null, false);
				}
			}
		}

		internal static void AwakeHierarchy(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.m_Components.ToArray())
			{
				Awake(c);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				AwakeHierarchy(child.gameObject);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			Step(co);
			if (!co.done)
			{
				s_Coroutines.Add(co);
			}
			return co;
		}

		static void Step(Coroutine co)
		{
			if (!co.routine.MoveNext())
			{
				co.done = true;
				return;
			}
			object y = co.routine.Current;
			if (y is IEnumerator)
			{
				y = StartCoroutine(co.owner, (IEnumerator)y);
			}
			co.waitingFor = y;
			co.yieldFrame = Time.frameCount;
			if (y is WaitForSeconds)
			{
				co.resumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.waitingFor;
			if (y is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (y is WaitForSeconds)
			{
				return Time.time + 1e-5f >= co.resumeTime;
			}
			if (y is Coroutine)
			{
				return ((Coroutine)y).done;
			}
			if (y is IAsyncWait)
			{
				return ((IAsyncWait)y).isDone;
			}
			return Time.frameCount > co.yieldFrame;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.done)
				{
					continue;
				}
				if (!co.owner || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
				}
				else if (Ready(co, endOfFrame))
				{
					try
					{
						Step(co);
					}
					catch (Exception e)
					{
						co.done = true;
						Debug.LogError(e.GetType().Name + ": " + e.Message);
					}
				}
			}
			s_Coroutines.RemoveAll(c => c.done);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.activeInHierarchy)
				{
					list.AddRange(go.m_Components.OfType<MonoBehaviour>());
				}
			}
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb && mb.enabled && mb.m_Started && mb.gameObject.activeInHierarchy)
				{
					Guarded(mb, message);
				}
			}
		}

		/// <summary>
		/// FixedUpdate runs exactly once per call here, after Time.Advance, whatever deltaTime is;
		/// Unity runs it zero or more times per frame on its fixed timestep. OnGUI is also sent
		/// once per frame, where Unity sends it once per GUI event, at least for layout and
		/// repaint.
		/// </summary>
		internal static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb && mb.enabled && !mb.m_Started && mb.gameObject.activeInHierarchy)
				{
					mb.m_Started = true;
					Guarded(mb, "Start");
				}
			}
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunInvokes();
			ResumeCoroutines(false);
			Broadcast("LateUpdate");
			StandIn.Drawn.Clear();
			GUI.BeginPass();
			Broadcast("OnGUI");
			ResumeCoroutines(true);
			ProcessDestroys();
		}

		/// <summary>As the engine does, an exception in a script's message is logged and the loop goes on.</summary>
		static void Guarded(MonoBehaviour mb, string message)
		{
			try
			{
				Call(mb, message, null, false);
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message);
			}
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke i in s_Invokes.ToArray())
			{
				if (!i.target)
				{
					s_Invokes.Remove(i);
				}
				else if (i.time <= Time.time + 1e-5f && i.target.gameObject.activeInHierarchy)
				{
					s_Invokes.Remove(i);
					Guarded(i.target, i.method);
				}
			}
		}

		internal static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> p in s_PendingDestroy.ToArray())
			{
				if (p.Value <= Time.time + 1e-5f)
				{
					s_PendingDestroy.Remove(p);
					DestroyNow(p.Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				if (go.transform.m_Parent != null)
				{
					go.transform.m_Parent.m_Children.Remove(go.transform);
				}
				DestroyHierarchy(go);
			}
			else if (c != null)
			{
				if (c is Transform)
				{
					// Destroying a Transform is ignored here without a message; Unity also refuses
					// it, but logs an error.
					return;
				}
				c.gameObject.m_Components.Remove(c);
				DestroyComponent(c);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyHierarchy(GameObject go)
		{
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				DestroyHierarchy(child.gameObject);
			}
			foreach (Component c in go.m_Components.ToArray())
			{
				DestroyComponent(c);
			}
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		/// <summary>
		/// Only OnDestroy is sent, and only to a behaviour that was awoken; Unity sends OnDisable
		/// first to an enabled, active behaviour.
		/// </summary>
		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken)
			{
				Call(c, "OnDestroy", null, false);
			}
			c.m_Destroyed = true;
		}

		/// <summary>Copies a GameObject with its components' serialized fields and its children; references inside the copy are pointed at the copy.</summary>
		internal static GameObject CloneGameObject(GameObject source, Action<Transform> place)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyHierarchy(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Value is Component && !(pair.Value is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			if (place != null)
			{
				place(copy.transform);
			}
			AwakeHierarchy(copy);
			return copy;
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(true);
			go.name = source.name;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			if (!source.activeSelf)
			{
				typeof(GameObject).GetField("m_ActiveSelf", Any).SetValue(go, false);
			}
			map[source] = go;
			foreach (Component c in source.m_Components)
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
				if (c is Transform)
				{
					Transform t = (Transform)c, nt = (Transform)n;
					go.transform = nt;
					nt.m_LocalPosition = t.m_LocalPosition;
					nt.m_LocalRotation = t.m_LocalRotation;
					nt.m_LocalScale = t.m_LocalScale;
					nt.m_Parent = parent;
					if (parent != null)
					{
						parent.m_Children.Add(nt);
					}
				}
			}
			foreach (Transform child in source.transform.m_Children)
			{
				CopyHierarchy(child.gameObject, go.transform, map);
			}
			return go;
		}

		/// <summary>
		/// Non-public fields of script types are skipped even when marked [SerializeField], which
		/// Unity copies on Instantiate. Apart from arrays and generic lists, which Remap copies, a
		/// field holding a plain serializable class object is shared with the source; Unity gives
		/// the copy its own instance.
		/// </summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Any | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.Name == "m_Awoken" || f.Name == "m_Started")
					{
						continue;
					}
					if (!engine && !f.IsPublic)
					{
						continue;
					}
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					if (copy.Rank == 1 && copy.GetValue(i) is Object)
					{
						copy.SetValue(Remap(copy.GetValue(i), map), i);
					}
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(Remap(item, map));
				}
				return copy;
			}
			return value;
		}

		/// <summary>Takes an object and its children out of the scene, as an asset is.</summary>
		internal static void Detach(GameObject go)
		{
			s_Objects.Remove(go);
			foreach (Transform child in go.transform.m_Children)
			{
				Detach(child.gameObject);
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				DestroyHierarchy(go);
			}
			s_Objects.Clear();
			s_PendingDestroy.Clear();
			s_Invokes.Clear();
			s_Coroutines.Clear();
		}
	}

	/// <summary>What a coroutine can wait on until it is done (WWW, AssetBundleRequest).</summary>
	internal interface IAsyncWait
	{
		bool isDone { get; }
	}
}
