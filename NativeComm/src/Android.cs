/*
 * Bridges outgoing messages to an Android Java class through reflection on UnityEngine's
 * AndroidJavaClass. initListener, which runs from the base constructor, finds the static-call
 * method and creates the Java object, and send passes each message to its onMessage method.
 */
using System.Collections.Generic;
using fastJSON;

using System;
using System.Reflection;

namespace NativeComm
{
	class Android : NComm
	{
		private object aNative;

		private MethodInfo csInfo;

		protected override void initListener()
		{
			initNativeCoreBehaviourListener();
			
			Type t = Type.GetType("UnityEngine.AndroidJavaClass,UnityEngine");
			csInfo = AndroidNativeComm.getCallStaticMethod(t);

			try
			{
				// If this fails, aNative stays null and every later send returns without doing
				// anything.
				aNative = Activator.CreateInstance(t, "com.gallenia.anative.ANative");
			}
			catch (Exception)
            {
			    // Do nothing
			}
        }

		public override void send(int component, int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
		{
			if (aNative == null)
				return;

			// Null data is passed on as a null string, not as JSON.
			string j = data == null ?  null : JSON.Instance.ToJSON(data);

            csInfo.Invoke(aNative, new object[] { "onMessage", new object[] { component, command, reqId, arg1, arg2, j } });
		}
	}
}
