// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): nothing is rendered;
// the text of each control drawn goes to StandIn.Drawn, and StandIn.Click/Enter answer the controls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name = "";

	}

	public sealed class GUISkin : Object
	{
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		static readonly GUISkin s_DefaultSkin = new GUISkin();
		static GUISkin s_Skin;
		static readonly Dictionary<string, int> s_Controls = new Dictionary<string, int>();
		static int s_PassStart;
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static bool enabled = true;
		public static bool changed;

		public static GUISkin skin
		{
			get { return s_Skin ?? s_DefaultSkin; }
			set { s_Skin = value; }
		}

		internal static void BeginPass()
		{
			s_Skin = null;
			changed = false;
			s_Controls.Clear();
			s_PassStart = StandIn.Drawn.Count;
		}

		internal static void Draw(string text)
		{
			StandIn.Drawn.Add(text ?? "");
		}

		/// <summary>Draws a control's label and gives its occurrence among the controls drawn with it in the pass.</summary>
		static int Control(string label)
		{
			Draw(label);
			int n;
			if (label == null)
			{
				return 0;
			}
			s_Controls.TryGetValue(label, out n);
			s_Controls[label] = n + 1;
			return n;
		}

		/// <summary>
		/// GUI.enabled is not checked, so a click answers a control even while it is disabled,
		/// whereas Unity's disabled controls take no input.
		/// </summary>
		internal static bool Pressed(string label)
		{
			return StandIn.TakeClick(label, Control(label));
		}

		internal static bool Toggled(bool value, string label)
		{
			if (StandIn.TakeClick(label, Control(label)))
			{
				changed = true;
				return !value;
			}
			return value;
		}

		internal static T Field<T>(string label, T value)
		{
			return Answer(label, Control(label), value);
		}

		/// <summary>A field without a label answers to the text drawn just before it, as its occurrence among the texts drawn so.</summary>
		internal static T Beside<T>(T value)
		{
			string label = StandIn.Drawn.Count == 0 ? "" : StandIn.Drawn[StandIn.Drawn.Count - 1];
			return Answer(label, StandIn.Drawn.Skip(s_PassStart).Count(t => t == label) - 1, value);
		}

		static T Answer<T>(string label, int occurrence, T value)
		{
			T result = StandIn.TakeEntry(label, occurrence, value);
			changed |= !Equals(result, value);
			return result;
		}

		public static void Label(Rect position, string text) { Draw(text); }
		public static bool Button(Rect position, string text) { return Pressed(text); }
	}

	public static class GUILayout
	{
		/// <summary>
		/// Layout options and areas do nothing in this stub, unlike Unity, which sizes and places
		/// controls by them.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void FlexibleSpace() { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Draw(image == null ? "" : image.name); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggled(value, text); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggled(value, text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field<string>(null, text); }
	}
}
