// Stand-in for Unity's UnityEngine.Object (engine stand-in: destroyed objects compare equal to null).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Each object takes an instance ID from a shared counter, and that ID is also its hash. The
	/// ==, != and bool conversions treat a destroyed object as equal to null. Equals against a
	/// non-null value that is not an Object is always false. ShallowClone gives the copy a fresh ID
	/// and clears its destroyed flag.
	/// </summary>
	public class Object
	{
		static int s_NextInstanceId;

		int m_InstanceId;
		string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
			m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
		}

		public string name
		{
			get
			{
				Component component = this as Component;
				if (component != null && (object)component.m_GameObject != null)
				{
					return component.m_GameObject.m_Name;
				}
				return m_Name;
			}
			set
			{
				Component component = this as Component;
				if (component != null && (object)component.m_GameObject != null)
				{
					component.m_GameObject.m_Name = value;
					return;
				}
				m_Name = value;
			}
		}

		internal void NewInstanceId()
		{
			m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
		}

		internal Object ShallowClone()
		{
			Object copy = (Object)MemberwiseClone();
			copy.NewInstanceId();
			copy.m_Destroyed = false;
			return copy;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if ((object)otherObject == null && other != null)
			{
				return false;
			}
			return CompareBaseObjects(this, otherObject);
		}

		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = (object)lhs == null;
			bool rhsNull = (object)rhs == null;
			if (lhsNull && rhsNull)
			{
				return true;
			}
			if (rhsNull)
			{
				return lhs.m_Destroyed;
			}
			if (lhsNull)
			{
				return rhs.m_Destroyed;
			}
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return !CompareBaseObjects(exists, null);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Lifecycle.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Lifecycle.DestroyNow(obj);
		}

		public static Object Instantiate(Object original)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			return Cloner.Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object candidate in Lifecycle.LiveObjects(typeof(T), false))
			{
				found.Add((T)candidate);
			}
			return found.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object candidate in Lifecycle.LiveObjects(type, false))
			{
				return candidate;
			}
			return null;
		}
	}
}
