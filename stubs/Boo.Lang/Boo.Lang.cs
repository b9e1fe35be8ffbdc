// Stand-in for the Boo runtime (Boo.Lang.dll) that the decompiled UnityScript/Boo scripts call:
// only the members they use. NuGet does not serve Boo.Lang.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Boo.Lang
{
	/// <summary>A Boo generator: an enumerable whose enumerator the compiler writes.</summary>
	[Serializable]
	public abstract class GenericGenerator<T> : IEnumerable<T>
	{
		public abstract IEnumerator<T> GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>The state machine of a Boo generator: MoveNext switches on _state and calls Yield.</summary>
	[Serializable]
	public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
	{
		protected int _state;
		protected T _current;

		public T Current
		{
			get { return _current; }
		}

		object IEnumerator.Current
		{
			get { return _current; }
		}

		public abstract bool MoveNext();

		protected bool Yield(int state, T value)
		{
			_state = state;
			_current = value;
			return true;
		}

		public virtual void Reset()
		{
			_state = 0;
		}

		public virtual void Dispose()
		{
		}
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Boo's ==: strings and boxed numbers compare by value, null-safe.</summary>
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == rhs)
			{
				return true;
			}
			if (lhs == null || rhs == null)
			{
				return false;
			}
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
			}
			return lhs.Equals(rhs);
		}

		static bool IsNumber(object o)
		{
			TypeCode code = Type.GetTypeCode(o.GetType());
			return code >= TypeCode.Char && code <= TypeCode.Decimal;
		}

		/// <summary>Reads the named property (or field) of the target by reflection.</summary>
		public static object GetProperty(object target, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
			Type type = target.GetType();
			PropertyInfo property = type.GetProperty(name, flags);
			if (property != null)
			{
				return property.GetValue(target, null);
			}
			FieldInfo field = type.GetField(name, flags);
			if (field != null)
			{
				return field.GetValue(target);
			}
			throw new MissingMemberException(type.FullName, name);
		}

		/// <summary>Boo's + on untyped operands: concatenation where either side is a string.</summary>
		public static string op_Addition(object lhs, string rhs)
		{
			return lhs + rhs;
		}

		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}
	}
}
