using System.Collections.Generic;

namespace NativeComm.components.gamelib
{
	/// <summary>
	/// A game services player. Key "i" (id) must be present; "n" (name) may be left out.
	/// </summary>
	public class UserInfo
	{
		public readonly string id;
		public readonly string name;

		public UserInfo(Dictionary<string, object> data)
		{
			id = (string)data["i"];
			object n;
			if (data.TryGetValue("n", out n))
				name = (string)n;
		}
	}
}
