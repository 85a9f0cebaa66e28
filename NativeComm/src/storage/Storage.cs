using System;
using System.Collections.Generic;
using fastJSON;
using UnityEngine;

namespace NativeComm.storage
{
	/// <summary>
	/// A named key/value store, kept as one JSON entry in PlayerPrefs under its name. set changes
	/// the values in memory; commit writes them.
	/// </summary>
	public class Storage
	{
		protected readonly string name;
		private Dictionary<string, object> values;

		public Storage(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Loaded on first use, so that a subclass's encoding is ready by then.
		/// </summary>
		protected Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					values = import(PlayerPrefs.GetString(name, null)) ?? new Dictionary<string, object>();
				return values;
			}
			set
			{
				values = value;
			}
		}

		/// <summary>
		/// A missing or null value gives the default. Numbers read back from storage are Int64
		/// and are converted to the type asked for.
		/// </summary>
		public T get<T>(string key, T defaultValue)
		{
			object v;
			if (!Values.TryGetValue(key, out v) || v == null)
				return defaultValue;
			if (v is T)
				return (T)v;
			return (T)Convert.ChangeType(v, typeof(T));
		}

		public Storage set(string key, object value)
		{
			Values[key] = value;
			return this;
		}

		public virtual void commit()
		{
			PlayerPrefs.SetString(name, export());
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The values as they are stored.
		/// </summary>
		protected string export()
		{
			return encode(JSON.Instance.ToJSON(Values));
		}

		/// <summary>
		/// Null for missing or unreadable stored data.
		/// </summary>
		protected Dictionary<string, object> import(string stored)
		{
			if (string.IsNullOrEmpty(stored))
				return null;
			try
			{
				return JSON.Instance.Parse(decode(stored)) as Dictionary<string, object>;
			}
			catch (Exception)
			{
				return null;
			}
		}

		protected virtual string encode(string json)
		{
			return json;
		}

		protected virtual string decode(string stored)
		{
			return stored;
		}
	}
}
