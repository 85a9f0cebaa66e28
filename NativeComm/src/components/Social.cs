using System.Collections.Generic;

namespace NativeComm.components
{
	public class Social : BaseComp
	{
		// commands
		/** - data: "t" text, "u" link (left out when null) */
		private const int SHARE = 1;

		public Social(int commId, NComm nComm) : base(commId, nComm)
		{
		}

		public void share(string text, string url)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["t"] = text;
			if (url != null)
				data["u"] = url;
			send(SHARE, 0, data);
		}
	}
}
