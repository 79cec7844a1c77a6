// Stand-in for UnityEngine's device classes: Screen, ScreenOrientation, Caching, AndroidJavaClass, AndroidJavaObject (Unity engine)
using System;

namespace UnityEngine
{
	/// <summary>
	/// Only two of Unity's values are here: PortraitUpsideDown, LandscapeRight and AutoRotation are
	/// absent.
	/// </summary>
	public enum ScreenOrientation
	{
		Portrait = 1,
		LandscapeLeft = 3
	}

	public static class Screen
	{
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	}

	public static class Caching
	{
		public static int expirationDelay = 150 * 24 * 3600;
	}

	// There is no Android here: creating a Java object fails as it does off-device.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			throw new PlatformNotSupportedException("AndroidJavaObject " + className + ": there is no Android runtime here");
		}

		protected AndroidJavaObject() { }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			throw new PlatformNotSupportedException("AndroidJavaObject.Call " + methodName);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			throw new PlatformNotSupportedException("AndroidJavaObject.CallStatic " + methodName);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			throw new PlatformNotSupportedException("AndroidJavaObject.GetStatic " + fieldName);
		}

		/// <summary>
		/// Nothing is released here, whereas Unity's Dispose frees the Java object's reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			throw new PlatformNotSupportedException("AndroidJavaClass " + className + ": there is no Android runtime here");
		}
	}
}
