/*
 * iOS bridge that forwards component commands to native code and serializes the optional data
 * dictionary to JSON.
 */
using System.Collections.Generic;
using fastJSON;
using UnityEngine;

namespace NativeComm
{
    internal class iOS : NComm
    {
        protected override void initListener()
        {
            initNativeCoreBehaviourListener();
        }

        public override void send(int component, int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
        {
            // Null data is passed on as a null string, not as JSON.
            string sData = (data != null ? JSON.Instance.ToJSON(data) : null);
            iOSNativeComm.sendiOSCommand(component, command, reqId, arg1, arg2, sData);
        }
    }
}
