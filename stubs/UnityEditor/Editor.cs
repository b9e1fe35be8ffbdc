// Stand-in for the Unity editor's windows, menus, editor GUI, dialogs, prefs and selection.
// Nothing is shown: windows get their messages from EditorStandIn.Frame, dialogs and panels are
// answered by the host (EditorStandIn.Answer, EditorStandIn.PanelPath) and logged to StandIn.Log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
	/// <summary>The host's side of the editor: one editor frame, dialog answers, panel paths.</summary>
	public static class EditorStandIn
	{
		internal static readonly List<EditorWindow> s_Windows = new List<EditorWindow>();
		internal static readonly Queue<int> s_Answers = new Queue<int>();
		internal static readonly Dictionary<string, object> s_Prefs = new Dictionary<string, object>();
		internal static readonly Dictionary<string, bool> s_Readable = new Dictionary<string, bool>();
		internal static Transform[] s_Selection = new Transform[0];
		static Transform[] s_LastSelection = new Transform[0];
		static string s_LastHierarchy = "";

		/// <summary>The path the next SaveFolderPanel/SaveFilePanel returns ("" = cancelled).</summary>
		public static string PanelPath = "";

		static EditorStandIn()
		{
			StandIn.s_OnReset += () =>
			{
				s_Windows.Clear();
				s_Answers.Clear();
				s_Prefs.Clear();
				s_Readable.Clear();
				s_Selection = s_LastSelection = new Transform[0];
				s_LastHierarchy = "";
				PanelPath = "";
				EditorApplication.currentScene = "";
			};
		}

		/// <summary>The answer of the next dialog: 0 = first button.</summary>
		public static void Answer(int button)
		{
			s_Answers.Enqueue(button);
		}

		internal static int TakeAnswer()
		{
			return s_Answers.Count > 0 ? s_Answers.Dequeue() : 0;
		}

		/// <summary>One editor frame: OnEnable of new windows, OnHierarchyChange, OnSelectionChange, then OnGUI and Update.</summary>
		public static void Frame()
		{
			string hierarchy = string.Join(";", Scene.s_Objects.Where(go => go).Select(go => go.GetInstanceID() + ":" + go.name + ":" + (go.transform.parent == null ? 0 : go.transform.parent.GetInstanceID())));
			bool hierarchyChanged = hierarchy != s_LastHierarchy, selectionChanged = !s_Selection.SequenceEqual(s_LastSelection);
			s_LastHierarchy = hierarchy;
			s_LastSelection = s_Selection;
			foreach (EditorWindow w in s_Windows.ToArray())
			{
				if (!w.m_Enabled)
				{
					w.m_Enabled = true;
					Send(w, "OnEnable");
				}
				if (hierarchyChanged)
				{
					Send(w, "OnHierarchyChange");
				}
				if (selectionChanged)
				{
					Send(w, "OnSelectionChange");
				}
			}
			StandIn.Drawn.Clear();
			foreach (EditorWindow w in s_Windows.ToArray())
			{
				GUI.BeginPass();
				Send(w, "OnGUI");
				Send(w, "Update");
			}
		}

		/// <summary>Calls a window's message; an exception is logged, as the editor does, and the frame goes on.</summary>
		internal static void Send(EditorWindow w, string message)
		{
			MethodInfo m = Scene.Find(w.GetType(), message);
			if (m == null)
			{
				return;
			}
			try
			{
				m.Invoke(w, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}
	}

	public class EditorWindow : Object
	{
		internal bool m_Enabled;
		public string title = "";
		public Rect position = new Rect(0f, 0f, 400f, 300f);

		/// <summary>The open window of that type, or a new one, shown.</summary>
		public static EditorWindow GetWindow(Type t)
		{
			EditorWindow w = EditorStandIn.s_Windows.FirstOrDefault(x => x.GetType() == t);
			if (w == null)
			{
				w = (EditorWindow)Activator.CreateInstance(t, true);
				w.name = w.title = t.Name;
				w.Show();
			}
			return w;
		}

		public void Show()
		{
			if (!EditorStandIn.s_Windows.Contains(this))
			{
				EditorStandIn.s_Windows.Add(this);
			}
		}

		public void Repaint() { }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class MenuItem : Attribute
	{
		public string menuItem;

		public MenuItem(string itemName)
		{
			menuItem = itemName;
		}
	}

	public static class EditorApplication
	{
		public static string currentScene = "";
		public static bool isPaused;

		/// <summary>Runs the static method marked [MenuItem] with that path.</summary>
		public static bool ExecuteMenuItem(string menuItemPath)
		{
			// The project's scripts: the assemblies built against the editor.
			foreach (Type t in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEditor")).SelectMany(a => a.GetTypes()))
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.GetCustomAttributes(typeof(MenuItem), false).Cast<MenuItem>().Any(i => i.menuItem == menuItemPath))
					{
						m.Invoke(null, null);
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>Layout is not computed; fields draw their label and return what the host entered.
	/// A field without a label answers to the text drawn just before it, the label beside it.</summary>
	public static class EditorGUILayout
	{
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Separator() { }
		public static void Space() { }

		public static Object ObjectField(string label, Object obj, Type objType, params GUILayoutOption[] options) { return GUI.Field(label, obj); }
		public static Object ObjectField(Object obj, Type objType, params GUILayoutOption[] options) { return GUI.Beside(obj); }
		public static string TextField(string label, string text, params GUILayoutOption[] options) { return GUI.Field(label, text); }
		public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return Mathf.Clamp(GUI.Field(label, value), leftValue, rightValue); }
		public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) { return GUI.Beside(selectedIndex); }
		public static int IntPopup(int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) { return GUI.Beside(selectedValue); }
		public static int LayerField(int layer, params GUILayoutOption[] options) { return GUI.Beside(layer); }
	}

	public static partial class EditorUtility
	{
		public static bool DisplayDialog(string title, string message, string ok, string cancel)
		{
			StandIn.Log.Add("Dialog: " + title + ": " + message);
			return EditorStandIn.TakeAnswer() == 0;
		}

		public static bool DisplayDialog(string title, string message, string ok) { return DisplayDialog(title, message, ok, ""); }

		public static int DisplayDialogComplex(string title, string message, string ok, string cancel, string alt)
		{
			StandIn.Log.Add("Dialog: " + title + ": " + message);
			return EditorStandIn.TakeAnswer();
		}

		public static string SaveFolderPanel(string title, string folder, string defaultName) { return TakePanelPath(); }
		public static string SaveFilePanel(string title, string directory, string defaultName, string extension) { return TakePanelPath(); }

		static string TakePanelPath()
		{
			string path = EditorStandIn.PanelPath;
			EditorStandIn.PanelPath = "";
			return path;
		}

		public static void DisplayProgressBar(string title, string info, float progress)
		{
			StandIn.Log.Add("Progress: " + title + ": " + info);
		}

		public static void ClearProgressBar() { }
	}

	public static class EditorPrefs
	{
		public static bool HasKey(string key) { return EditorStandIn.s_Prefs.ContainsKey(key); }
		public static void SetBool(string key, bool value) { EditorStandIn.s_Prefs[key] = value; }
		public static void SetInt(string key, int value) { EditorStandIn.s_Prefs[key] = value; }
		public static void SetString(string key, string value) { EditorStandIn.s_Prefs[key] = value; }
		public static bool GetBool(string key) { return Get(key, false); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static string GetString(string key) { return Get(key, ""); }

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return EditorStandIn.s_Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
	}

	public static class Selection
	{
		/// <summary>The selected scene transforms; the host sets them.</summary>
		public static Transform[] transforms
		{
			get { return EditorStandIn.s_Selection.Where(t => t).ToArray(); }
			set { EditorStandIn.s_Selection = value ?? new Transform[0]; }
		}
	}

	public class AssetImporter : Object
	{
		public string assetPath = "";

		/// <summary>The importer of the asset at the path: a TextureImporter for an image file, null where nothing is.</summary>
		public static AssetImporter GetAtPath(string path)
		{
			if (Assets.Get(path) == null && !File.Exists(Assets.FullPath(path)))
			{
				return null;
			}
			string ext = Path.GetExtension(path).ToLowerInvariant();
			AssetImporter importer = ext == ".png" || ext == ".jpg" || ext == ".tga" || ext == ".psd" ? new TextureImporter() : new AssetImporter();
			importer.assetPath = path;
			return importer;
		}
	}

	public class TextureImporter : AssetImporter
	{
		/// <summary>Kept per asset path; an imported image is not readable until set, as in Unity.</summary>
		public bool isReadable
		{
			get { bool r; return EditorStandIn.s_Readable.TryGetValue(assetPath, out r) && r; }
			set { EditorStandIn.s_Readable[assetPath] = value; }
		}
	}
}
