// Stand-in for Unity's UnityEngine.Input with Touch, TouchPhase, Gyroscope, Compass and LocationService (engine stand-in; the driver feeds it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		internal Gyroscope()
		{
			attitude = Quaternion.identity;
			gravity = new Vector3(0f, 0f, -1f);
		}

		public bool enabled { get; set; }
		/// <summary>The device lies still, face up: no rotation, gravity along -Z (in g).</summary>
		public Quaternion attitude { get; internal set; }
		public Vector3 gravity { get; internal set; }
	}

	public class Compass
	{
		internal Compass()
		{
		}

		public bool enabled { get; set; }
		public float trueHeading { get; internal set; }
		/// <summary>Magnetic field in microteslas, in device axes.</summary>
		public Vector3 rawVector { get; internal set; }
		/// <summary>Time of the last heading update in seconds since 1970, as Unity's; 0 before any.</summary>
		public double timestamp { get; internal set; }
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Running = 2,
		Failed = 3,
	}

	public struct LocationInfo
	{
		internal float m_Latitude;
		internal float m_Longitude;

		public float latitude { get { return m_Latitude; } }
		public float longitude { get { return m_Longitude; } }
	}

	public class LocationService
	{
		private bool m_HasFix;
		private LocationInfo m_Fix;

		internal LocationService()
		{
		}

		public LocationServiceStatus status { get; private set; }

		public void Start()
		{
			status = LocationServiceStatus.Running;
		}

		/// <summary>The last fix while the service runs; before a fix (or when stopped) all zero.</summary>
		public LocationInfo lastData
		{
			get
			{
				if (status != LocationServiceStatus.Running || !m_HasFix)
				{
					return new LocationInfo();
				}
				return m_Fix;
			}
		}

		internal void SetFix(float latitude, float longitude)
		{
			m_Fix.m_Latitude = latitude;
			m_Fix.m_Longitude = longitude;
			m_HasFix = true;
		}

		internal void Reset()
		{
			m_HasFix = false;
			m_Fix = new LocationInfo();
			status = LocationServiceStatus.Stopped;
		}
	}

	public static class Input
	{
		// Touches with the frame in which they are seen.
		private static readonly List<KeyValuePair<int, Touch>> s_Touches = new List<KeyValuePair<int, Touch>>();
		private static Gyroscope s_Gyro = new Gyroscope();
		private static Compass s_Compass = new Compass();
		private static readonly LocationService s_Location = new LocationService();

		public static bool multiTouchEnabled { get; set; } = true;

		/// <summary>The device lies still, face up: gravity along -Z (in g).</summary>
		public static Vector3 acceleration { get; internal set; } = new Vector3(0f, 0f, -1f);

		public static Gyroscope gyro { get { return s_Gyro; } }
		public static Compass compass { get { return s_Compass; } }
		public static LocationService location { get { return s_Location; } }

		public static int touchCount
		{
			get { return Current().Count; }
		}

		public static Touch GetTouch(int index)
		{
			List<Touch> current = Current();
			if (index < 0 || index >= current.Count)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return current[index];
		}

		private static List<Touch> Current()
		{
			int frame = Time.frameCount;
			List<Touch> current = new List<Touch>();
			lock (s_Touches)
			{
				s_Touches.RemoveAll(t => t.Key < frame);
				foreach (KeyValuePair<int, Touch> t in s_Touches)
				{
					if (t.Key == frame)
					{
						current.Add(t.Value);
					}
				}
			}
			return current;
		}

		// A touch that begins (phase Began) in the given frame.
		internal static void AddTouch(Vector2 position, int frame)
		{
			lock (s_Touches)
			{
				int count = s_Touches.FindAll(t => t.Key == frame).Count;
				if (!multiTouchEnabled && count > 0)
				{
					return;
				}
				Touch touch = new Touch();
				touch.position = position;
				touch.phase = TouchPhase.Began;
				s_Touches.Add(new KeyValuePair<int, Touch>(frame, touch));
			}
		}

		internal static void ResetState()
		{
			lock (s_Touches)
			{
				s_Touches.Clear();
			}
			multiTouchEnabled = true;
			acceleration = new Vector3(0f, 0f, -1f);
			s_Gyro = new Gyroscope();
			s_Compass = new Compass();
			s_Location.Reset();
		}
	}
}
