using System.Runtime.InteropServices;

namespace NativeComm
{
	/// <summary>
	/// The entry point that the iOS app links in for the native side; data is a JSON string or
	/// null.
	/// </summary>
	public static class iOSNativeComm
	{
		[DllImport("__Internal")]
		public static extern void sendiOSCommand(int component, int command, int reqId, int arg1, int arg2, string data);
	}
}
