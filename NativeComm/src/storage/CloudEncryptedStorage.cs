using System;
using System.Collections.Generic;
using NativeComm.components;
using NativeComm.components.gamelib;

namespace NativeComm.storage
{
	/// <summary>
	/// An EncryptedStorage that is also kept as a saved game of the signed-in player, under the
	/// storage's name. Given a player, it loads the saved game and reports one initial load when
	/// the answer comes, whatever it is; saved data that differs replaces the local values (data
	/// updated); a saved game the service reports in conflict is handed to the conflict callback
	/// and then overwritten with the local values. Each commit is also saved to the cloud while a
	/// player is signed in and cloud sync is available.
	/// </summary>
	public class CloudEncryptedStorage : EncryptedStorage
	{
		private readonly GameLib gameLib;
		private readonly Action<CloudEncryptedStorage, bool> onDataUpdated;
		private readonly Action<CloudEncryptedStorage, Dictionary<string, object>> onConflict;
		private readonly Action<CloudEncryptedStorage> onInitialLoad;
		private UserInfo user;
		private string lastUserId;
		private bool userChanged;
		private bool initialLoadPending;
		private bool cloudSyncAvailable;

		public CloudEncryptedStorage(string name, string password, GameLib gameLib,
			Action<CloudEncryptedStorage, bool> onDataUpdated,
			Action<CloudEncryptedStorage, Dictionary<string, object>> onConflict,
			Action<CloudEncryptedStorage> onInitialLoad, bool legacyMode) : base(name, password, legacyMode)
		{
			this.gameLib = gameLib;
			this.onDataUpdated = onDataUpdated;
			this.onConflict = onConflict;
			this.onInitialLoad = onInitialLoad;
			gameLib.setSavedGameCB(name, onSavedGame, onSavedGameConflict);
		}

		public void setCloudSyncAvailable(bool available)
		{
			cloudSyncAvailable = available;
		}

		/// <summary>
		/// A null user (signed out) stops the syncing. userChanged, given with the next data
		/// update, tells whether the saved game belongs to another player than the last one.
		/// </summary>
		public void setUser(UserInfo userInfo)
		{
			user = userInfo;
			if (userInfo == null)
				return;
			userChanged = lastUserId != null && lastUserId != userInfo.id;
			lastUserId = userInfo.id;
			initialLoadPending = true;
			gameLib.loadStorageData(name);
		}

		public override void commit()
		{
			base.commit();
			if (user != null && cloudSyncAvailable)
				gameLib.setStorageData(name, export(), false, delegate(bool saved) {
				});
		}

		private void onSavedGame(string data, bool isOK, string id, bool dataNotChanged)
		{
			if (isOK && user != null && cloudSyncAvailable)
			{
				Dictionary<string, object> saved = import(data);
				if (saved == null)
				{
					// No saved game yet: the local values become the first one.
					commit();
				}
				else if (!dataNotChanged)
				{
					Values = saved;
					base.commit();
					onDataUpdated(this, userChanged);
				}
			}
			if (initialLoadPending)
			{
				initialLoadPending = false;
				onInitialLoad(this);
			}
		}

		private void onSavedGameConflict(List<object> versions, string id)
		{
			Dictionary<string, object> newData = versions.Count > 0 ? import((string)versions[0]) : null;
			onConflict(this, newData);
			gameLib.setStorageData(name, export(), true, delegate(bool saved) {
			});
		}
	}
}
