/*
 * Base for components. Each is tied to one component id and forwards its commands to the shared
 * NComm send. It can also store callback values under an increasing request id, to be read back
 * once when native code answers.
 */
using System;
using System.Collections.Generic;


namespace NativeComm.components
{
	public abstract class BaseComp
	{
        public const int OK = 1;
		public const int ERROR = 2;

		private NComm nComm;

		private readonly int commId;

		private int requestCount;
	    private Dictionary<int, object[]> callbacks;

        public BaseComp(int commId, NComm nComm)
		{
			this.commId = commId;
			this.nComm = nComm;

		    callbacks = new Dictionary<int, object[]>();
		}

		public static int getIntKey(Dictionary<string, object> data, string key)
		{
			if (data[key] is int)
				return (int)data[key];

			// Values that are neither int nor Int64 throw InvalidCastException, and an Int64
			// outside the int range throws OverflowException.
			return Convert.ToInt32((Int64)data[key]);
		}

		public virtual void handleCommand(int command, int reqId, int arg1, int arg2,
			Dictionary<string, object> data)
		{

		}

		protected int addCallbacks(params object[]values)
		{
			// Ids start at 1 and are never reused, so they don't clash with the 0 used by sends
			// that need no callback.
			this.requestCount += 1;

			callbacks.Add(this.requestCount, values);

			return this.requestCount;
		}

		private object[] getCallbacks(int reqId)
		{
			// Each entry is read once and then removed; an unknown or already used id throws
			// KeyNotFoundException.
			object[] values = callbacks[reqId];
			callbacks.Remove(reqId);

			return values;
		}

		protected T getCallback<T>(int reqId, int index)
		{
			object[] cb = getCallbacks(reqId);

			return (T)cb[index];
		}

		protected void send(int command, int reqId)
		{
			send(command, reqId, 0, 0, null);
		}

		protected void send(int command, int reqId, Dictionary<string, object> data)
		{
			send(command, reqId, 0, 0, data);
		}

		protected void send(int command, int reqId, int arg1, int arg2, Dictionary<string, object> data)
		{
			nComm.send(commId, command, reqId, arg1, arg2, data);
		}
	}
}
