using System.Collections.Generic;

namespace NativeComm.util
{
	/// <summary>
	/// Where a store page is: the market kind (1 Apple, 2 to 4 the Android stores, 5 Windows,
	/// 6 the third-party store) and the ids that market needs.
	/// </summary>
	public class MarketInfo
	{
		public readonly int market;
		public readonly string id;
		public readonly string appSchema;
		public readonly string packageFamilyName;
		public readonly string appName;
		public readonly string phoneId;

		public MarketInfo(int market, string id) : this(market, id, null)
		{
		}

		public MarketInfo(int market, string id, string appSchema)
		{
			this.market = market;
			this.id = id;
			this.appSchema = appSchema;
		}

		public MarketInfo(int market, string appSchema, string packageFamilyName, string appName, string phoneId)
		{
			this.market = market;
			this.appSchema = appSchema;
			this.packageFamilyName = packageFamilyName;
			this.appName = appName;
			this.phoneId = phoneId;
		}

		/// <summary>
		/// Writes "m" (market) and, where set, "i" (id), "s" (app schema), "f" (package family
		/// name), "n" (app name) and "p" (phone id).
		/// </summary>
		public void export(Dictionary<string, object> data)
		{
			data["m"] = market;
			put(data, "i", id);
			put(data, "s", appSchema);
			put(data, "f", packageFamilyName);
			put(data, "n", appName);
			put(data, "p", phoneId);
		}

		private static void put(Dictionary<string, object> data, string key, string value)
		{
			if (value != null)
				data[key] = value;
		}
	}
}
