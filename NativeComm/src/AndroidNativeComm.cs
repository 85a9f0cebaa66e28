using System;
using System.Reflection;

namespace NativeComm
{
	/// <summary>
	/// The engine's Java bridge is reached by reflection, so this library needs no reference to
	/// its Android-only classes.
	/// </summary>
	public static class AndroidNativeComm
	{
		/// <summary>
		/// CallStatic(string methodName, params object[] args) of the Java class type.
		/// </summary>
		public static MethodInfo getCallStaticMethod(Type javaClass)
		{
			return javaClass.GetMethod("CallStatic", new Type[] { typeof(string), typeof(object[]) });
		}
	}
}
