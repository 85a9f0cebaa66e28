using System.Collections.Generic;

namespace NativeComm
{
	/// <summary>
	/// This build holds no native side for the editor and other players, so commands sent there are dropped and get no
	/// reply.
	/// </summary>
	internal class Other : NComm
	{
		protected override void initListener()
		{
			initNativeCoreBehaviourListener();
		}

		public override void send(int component, int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
		{
		}
	}
}
