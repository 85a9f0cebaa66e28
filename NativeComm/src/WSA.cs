using System.Collections.Generic;
using UnityEngine;

namespace NativeComm
{
	/// <summary>
	/// This build holds no native side for Windows Store apps, so commands sent there are dropped
	/// and get no reply.
	/// </summary>
	internal class WSA : NComm
	{
		public static bool isRunningOnPhone()
		{
			return SystemInfo.deviceType == DeviceType.Handheld;
		}

		public static bool isTouchCapable()
		{
			return Input.touchSupported;
		}

		protected override void initListener()
		{
			initNativeCoreBehaviourListener();
		}

		public override void send(int component, int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
		{
		}
	}
}
