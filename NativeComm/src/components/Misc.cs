using System;
using System.Collections.Generic;

namespace NativeComm.components
{
	public class Misc : BaseComp
	{
		// commands
		private const int GET_PACKAGE_VERSION = 1;
		/** - data: "t" text */
		private const int SHOW_TOAST = 2;
		private const int GET_PLATFORM_HARDWARE = 3;
		private const int GET_PLATFORM_VARIANT = 4;
		/** - data: "t" title, "m" message, "o" ok button, "c" cancel button (left out when null) */
		private const int SHOW_ALERT = 5;

		// receivers
		/** - data: "v" version */
		private const int R_PACKAGE_VERSION = 1;
		/** - arg1 -> 1 on a TV, arg2 -> 1 on a tablet */
		private const int R_PLATFORM_HARDWARE = 2;
		/** - arg1 -> store variant, arg2 -> games variant */
		private const int R_PLATFORM_VARIANT = 3;
		/** - arg1 -> OK when the ok button was chosen */
		private const int R_ALERT = 4;
		/** - arg1 -> 1 while a native screen is over the game, 0 after; sent without a request */
		private const int R_ACTIVITY = 5;

		private Action<bool> activityCB;

		public Misc(int commId, NComm nComm) : base(commId, nComm)
		{
		}

		public void getPackageVersion(Action<string> cb)
		{
			int reqId = addCallbacks(cb);
			send(GET_PACKAGE_VERSION, reqId);
		}

		public void showToast(string text)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["t"] = text;
			send(SHOW_TOAST, 0, data);
		}

		public void setActivityCB(Action<bool> cb)
		{
			activityCB = cb;
		}

		public void getPlatformHardware(Action<bool, bool> cb)
		{
			int reqId = addCallbacks(cb);
			send(GET_PLATFORM_HARDWARE, reqId);
		}

		public void getPlatformVariant(Action<int, int> cb)
		{
			int reqId = addCallbacks(cb);
			send(GET_PLATFORM_VARIANT, reqId);
		}

		public void showAlert(string title, string msg, string okBut, string cancelBut, Action<bool> cb)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["t"] = title;
			data["m"] = msg;
			data["o"] = okBut;
			if (cancelBut != null)
				data["c"] = cancelBut;
			int reqId = addCallbacks(cb);
			send(SHOW_ALERT, reqId, data);
		}

		/// <summary>
		/// Unknown commands are ignored.
		/// </summary>
		public override void handleCommand(int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
		{
			switch (command)
			{
				case R_PACKAGE_VERSION:
					getCallback<Action<string>>(reqId, 0)((string)data["v"]);
					break;
				case R_PLATFORM_HARDWARE:
					getCallback<Action<bool, bool>>(reqId, 0)(arg1 == 1, arg2 == 1);
					break;
				case R_PLATFORM_VARIANT:
					getCallback<Action<int, int>>(reqId, 0)(arg1, arg2);
					break;
				case R_ALERT:
					getCallback<Action<bool>>(reqId, 0)(arg1 == OK);
					break;
				case R_ACTIVITY:
					// If no callback has been set, the activity change is dropped.
					if (activityCB != null)
						activityCB(arg1 == 1);
					break;
			}
		}
	}
}
