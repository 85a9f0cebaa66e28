using System.Collections.Generic;
using fastJSON;
using NativeComm.components;
using UnityEngine;

namespace NativeComm.core
{
	/// <summary>
	/// The object that the native side answers to. A reply is the engine's
	/// UnitySendMessage(OBJECT_NAME, METHOD_NAME, json), where json is one object with the keys
	/// "component", "command", "reqId", "arg1", "arg2" (whole numbers) and "data" (an object,
	/// or null or left out when there is none).
	/// </summary>
	public class CoreNativeBehaviour : MonoBehaviour
	{
		public const string OBJECT_NAME = "NativeCommReceiver";
		public const string METHOD_NAME = "onNativeMessage";

		private NCommInterface nComm;

		public static CoreNativeBehaviour getInstance(NComm nComm)
		{
			GameObject go = new GameObject(OBJECT_NAME);
			DontDestroyOnLoad(go);
			CoreNativeBehaviour bh = go.AddComponent<CoreNativeBehaviour>();
			bh.nComm = nComm;
			return bh;
		}

		void Update()
		{
			nComm.onUpdate();
		}

		public void onNativeMessage(string message)
		{
			Dictionary<string, object> msg = (Dictionary<string, object>)JSON.Instance.Parse(message);
			object data;
			msg.TryGetValue("data", out data);
			nComm.onNativeMessage(BaseComp.getIntKey(msg, "component"), BaseComp.getIntKey(msg, "command"),
				BaseComp.getIntKey(msg, "reqId"), BaseComp.getIntKey(msg, "arg1"), BaseComp.getIntKey(msg, "arg2"),
				data as Dictionary<string, object>);
		}
	}
}
