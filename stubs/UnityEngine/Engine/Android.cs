// Stand-in for UnityEngine's Java bridge (AndroidJavaClass, AndroidJavaObject): no Java runs here; the one system class the game asks about, android.os.StatFs, is answered from the local drive, other calls do nothing and return defaults.
using System;
using System.IO;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		const int StatFsBlockSize = 4096;
		readonly string mClassName;
		readonly object[] mArgs;

		public AndroidJavaObject(string className, params object[] args) { mClassName = className; mArgs = args ?? new object[0]; }

		public void Dispose() { }

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object r = Answer(methodName);
			return r != null ? (ReturnType)Convert.ChangeType(r, typeof(ReturnType)) : default(ReturnType);
		}
		public void CallStatic(string methodName, params object[] args) { }

		object Answer(string methodName)
		{
			if (mClassName != "android.os.StatFs" || mArgs.Length < 1) return null;
			DriveInfo drive;
			try { drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(mArgs[0].ToString()))); }
			catch (Exception) { return null; }
			switch (methodName)
			{
				case "getBlockSize": return StatFsBlockSize;
				case "getAvailableBlocks": return (int)Math.Min(int.MaxValue, drive.AvailableFreeSpace / StatFsBlockSize);
				case "getBlockCount": return (int)Math.Min(int.MaxValue, drive.TotalSize / StatFsBlockSize);
			}
			return null;
		}
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
