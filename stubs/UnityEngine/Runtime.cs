// Stand-in for Unity's runtime services (Time, Input, Screen, Application, Debug, PlayerPrefs, the
// script attributes) and the host-side StandIn calls that drive them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	/// <summary>Host-side calls: not Unity API. The example and the tests drive the project through these.</summary>
	public static class StandIn
	{
		public static readonly List<string> Drawn = new List<string>();
		public static readonly List<string> Log = new List<string>();
		public static Vector3 MousePosition;
		public static bool Playing;
		internal static readonly Dictionary<(string, int), int> s_Clicks = new Dictionary<(string, int), int>();
		internal static readonly Dictionary<(string, int), List<object>> s_Entries = new Dictionary<(string, int), List<object>>();
		internal static event Action s_OnReset;

		/// <summary>One frame of the player loop.</summary>
		public static void Frame(float deltaTime = 0.02f)
		{
			Scene.Frame(deltaTime);
		}

		public static void Reset()
		{
			Scene.Reset();
			Time.ResetClock();
			Input.s_Axes.Clear();
			Input.s_HeldSince.Clear();
			MousePosition = Vector3.zero;
			PlayerPrefs.DeleteAll();
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			Assets.Clear();
			Log.Clear();
			Drawn.Clear();
			s_Clicks.Clear();
			s_Entries.Clear();
			Playing = false;
			if (s_OnReset != null)
			{
				s_OnReset();
			}
		}

		public static void SetAxis(string name, float value)
		{
			Input.s_Axes[name] = value;
		}

		public static void HoldKey(string name, bool held)
		{
			if (!held)
			{
				Input.s_HeldSince.Remove(name);
			}
			else if (!Input.s_HeldSince.ContainsKey(name))
			{
				Input.s_HeldSince[name] = Time.frameCount + 1;
			}
		}

		/// <summary>The next Button or Toggle drawn with that label reports a click; occurrence n is the
		/// n-th drawn with it in a GUI pass.</summary>
		public static void Click(string label, int occurrence = 0)
		{
			int n;
			s_Clicks.TryGetValue((label, occurrence), out n);
			s_Clicks[(label, occurrence)] = n + 1;
		}

		/// <summary>The next field of the value's kind drawn with that label returns the value; occurrence
		/// n is the n-th drawn with it in a GUI pass.</summary>
		public static void Enter(string label, object value, int occurrence = 0)
		{
			List<object> values;
			if (!s_Entries.TryGetValue((label, occurrence), out values))
			{
				s_Entries[(label, occurrence)] = values = new List<object>();
			}
			values.Add(value);
		}

		internal static bool TakeClick(string label, int occurrence)
		{
			int n;
			if (label == null || !s_Clicks.TryGetValue((label, occurrence), out n))
			{
				return false;
			}
			if (n <= 1)
			{
				s_Clicks.Remove((label, occurrence));
			}
			else
			{
				s_Clicks[(label, occurrence)] = n - 1;
			}
			return true;
		}

		internal static T TakeEntry<T>(string label, int occurrence, T current)
		{
			List<object> values = null;
			int at = label == null || !s_Entries.TryGetValue((label, occurrence), out values) ? -1 : values.FindIndex(v => v is T || v is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)));
			if (at < 0)
			{
				return current;
			}
			object value = values[at];
			values.RemoveAt(at);
			return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
		}
	}

	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
		}

		internal static void ResetClock()
		{
			time = 0f;
			deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		internal static readonly Dictionary<string, int> s_HeldSince = new Dictionary<string, int>();

		/// <summary>Unity's name of a key code: "q", "1", "escape", "left shift", "mouse 0".</summary>
		internal static string KeyName(KeyCode key)
		{
			string s = key.ToString();
			if (s.StartsWith("Alpha"))
			{
				return s.Substring(5);
			}
			if (s.StartsWith("Mouse"))
			{
				return "mouse " + s.Substring(5);
			}
			if (s.EndsWith("Arrow"))
			{
				return s.Substring(0, s.Length - 5).ToLowerInvariant();
			}
			return Regex.Replace(s, "(?<=[a-z])([A-Z])", " $1").ToLowerInvariant();
		}

		public static float GetAxis(string axisName)
		{
			float v;
			// An axis that was never set reads 0 in this stub; Unity throws an ArgumentException
			// for an axis that is not set up in the input settings.
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		/// <summary>
		/// An unknown key name gives false in this stub; Unity throws an ArgumentException for it,
		/// and GetButton does the same for an undefined button.
		/// </summary>
		public static bool GetKey(string name) { return s_HeldSince.ContainsKey(name); }

		public static bool GetKeyDown(string name)
		{
			int since;
			return s_HeldSince.TryGetValue(name, out since) && since == Time.frameCount;
		}

		public static bool GetKey(KeyCode key) { return GetKey(KeyName(key)); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(KeyName(key)); }
		public static bool GetButton(string buttonName) { return GetKey(buttonName); }
		public static bool GetButtonDown(string buttonName) { return GetKeyDown(buttonName); }
		public static Vector3 mousePosition { get { return StandIn.MousePosition; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values in this stub; Unity reports the real window size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static bool showCursor = true;
		public static bool lockCursor;
	}

	public static class Application
	{
		public static bool isPlaying { get { return StandIn.Playing; } }
		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); } }

		public static void LoadLevel(int index)
		{
			// Only logged in this stub; Unity loads the scene, and Quit below closes the player.
			StandIn.Log.Add("LoadLevel " + index);
		}

		public static void Quit()
		{
			StandIn.Log.Add("Quit");
		}
	}

	public static class Debug
	{
		public static void Log(object message) { StandIn.Log.Add(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { StandIn.Log.Add("Error: " + message); }
		/// <summary>
		/// Empty in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Held in memory only, and cleared by StandIn.Reset; Unity keeps PlayerPrefs on disk
		/// between runs.
		/// </summary>
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { s_Values[key] = value; }
		public static void SetString(string key, string value) { s_Values[key] = value; }
		public static int GetInt(string key, int defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static string GetString(string key, string defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static void DeleteAll() { s_Values.Clear(); }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
