using System.Collections.Generic;

namespace NativeComm
{
	/// <summary>
	/// What the receiver object calls on the bridge: each native reply, and each frame.
	/// </summary>
	public interface NCommInterface
	{
		void onNativeMessage(int component, int command, int reqId, int arg1, int arg2,
			Dictionary<string, object> data);

		void onUpdate();
	}
}
