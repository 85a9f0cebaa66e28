using System.Collections.Generic;

namespace NativeComm.components.gamelib
{
	/// <summary>
	/// A turn-based match; key "i" (match id) must be present.
	/// </summary>
	public class TBGameInfo
	{
		public readonly string id;

		public TBGameInfo(Dictionary<string, object> data)
		{
			id = (string)data["i"];
		}
	}
}
