// Stand-in for Unity's UnityEngine.SystemInfo (engine stand-in; describes the machine the stand-in runs on, which has no sensors).
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		private static string s_Id;

		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsLocationService { get { return true; } }

		/// <summary>Stable for this machine: a hash of the machine and user name.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id == null)
				{
					using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
					{
						byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
						s_Id = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
					}
				}
				return s_Id;
			}
		}

		public static string deviceModel { get { return "Engine stand-in (" + Environment.MachineName + ")"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return (int)(Environment.WorkingSet / (1024 * 1024)); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}
}
