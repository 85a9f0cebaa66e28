using System;
using System.Collections.Generic;
using NativeComm.components.gamelib;

namespace NativeComm.components
{
	/**
	 	Google Game service client.
    */
	public class GameLib : BaseComp
	{
        // init login status: user is not logged in
        public const int LOGIN_NO = 3;

		/// <summary>
		/// Sentinel value in arg1 of an R_SET_STORAGE_DATA reply meaning there is no status to
		/// report. It must not collide with the 1/2 status values.
		/// </summary>
		const int VOID_RETURN = 9999999;
		public const int PHOTO_SIZE_NONE = 0;
		public const int PHOTO_SIZE_SMALL = 1;
		public const int PHOTO_SIZE_NORMAL = 2;
		const int MATCH_CANCEL = 3;

		// result status of native responses
		const int STATUS_YES = 1;
		const int STATUS_NO = 2;

        // turn-base game result (for other participants)
		// player won the game
		public const int PLAYER_OUT_WON = 1;
		// player lost the game
		public const int PLAYER_OUT_LOST = 2;
		// player got a tie
		public const int PLAYER_OUT_TIE = 3;

		// commands
		/** - arg1 -> photoSize */
		const int INIT_LOGIN = 1;
		const int AUTH_USER = 2;
		const int CREATE_TB_GAME = 3;
		const int LOAD_GAMES = 4;
		const int GET_PLAYER_INFO = 5;
		const int GET_TB_GAME_DATA = 6;
		const int TB_SEND_MOVE = 7;
		const int TB_END_MATCH = 8;
		const int TB_NUDGE = 9;
        /** - arg1 -> must be 1(accept) or 0(reject) */
		const int TB_RESP_INVITE = 10;
		const int TB_REMATCH = 11;
		const int TB_REMOVE_GAME = 12;
		/** - arg1 -> PLAYER_OUT_XXX { WON, LOST, TIE } */
		const int TB_QUIT_OUT = 13;
		const int LOAD_FRIENDS = 14;
		const int FRIENDS_REQUEST = 15;
		const int SET_SCORE = 16;
		/** - arg1 -> 1=friend scope, 0=global scope */
		const int GET_SCORE = 17;
		const int SHOW_SCORES = 18;
		const int LOAD_ACHIEVEMENTS = 19;
		const int REPORT_ACHIEVEMENT = 20;
		const int GET_FRIENDS_BEST_SCORE = 21;
		const int SHOW_ACHIEVEMENTS = 22;
		const int LOGOUT_USER = 23;
		const int IS_AVAILABLE = 24;
		/** - arg1 -> leaderboard skip
			- arg2 -> limit (max. score count)
        */
		const int GET_SCORES = 25;
		
		const int GET_STORAGE_DATA = 26;
		/** - arg1 -> resolve */
		const int SET_STORAGE_DATA = 27;

		const int SHOW_USER_PROFILE = 28;

		const int IS_STORAGE_AVAILABLE = 29;

        /** - arg1 -> increment by */
        const int SEND_EVENT = 30;
        /** - arg1 -> 1(is active in title) 0 (is not active in title) */
        const int SET_PRESENCE = 31;

		// response
		const int R_LOGIN = 1;
		/// <summary>
		/// Response codes are numbered separately from command codes and must match the native side
		/// exactly. For example, CREATE_TB_GAME is 3 but its reply R_CREATE_TB_GAME is 2.
		/// </summary>
		const int R_CREATE_TB_GAME = 2;
		const int R_LOAD_GAMES = 3;
		const int R_GET_PLAYER_INFO = 4;
		const int R_GET_TB_GAME_DATA = 5;
		const int R_TB_SEND_MOVE = 6;
		const int R_TB_TURN_EVENT = 7;
		const int R_TB_END = 8;
		const int R_TB_END_MATCH = 9;
		const int R_TB_REQUEST_MATCH = 10;
		const int R_TB_ACCEPT_INVITE = 11;
		const int R_TB_NUDGE = 12;
		const int R_TB_RESP_INVITE = 13;
		const int R_TB_REMATCH = 14;
		const int R_TB_REMOVE_GAME = 15;
		const int R_TB_QUIT_OUT = 16;
		const int R_LOAD_FRIENDS = 17;
		const int R_FRIENDS_REQUEST = 18;
		const int R_GET_SCORE = 19;
		const int R_LOAD_ACHIEVEMENTS = 20;
		const int R_GET_FRIENDS_BEST_SCORE = 21;
		const int R_REPORT_ACHIEVEMENT = 22;
		const int R_IS_AVAILABLE = 23;
		const int R_GET_SCORES = 24;
		const int R_GET_STORAGE_DATA = 25;
		const int R_RESOLVE_STORAGE_CONFLICT = 26;
		const int R_SET_STORAGE_DATA = 27;
		const int R_IS_STORAGE_AVAILABLE = 28;
		const int R_SHOW_ACHIEVEMENTS = 29;

		/** - arg1 -> login status
			- arg2 -> forcedSign
			- arg3 -> previous user info
			- arg4 -> hasValidProfile */
		System.Action<int, bool, UserInfo, bool> loginStatus;
		UserInfo currentUser;
		Dictionary<string, System.Action<string, bool, string, bool>>
			storageDataCB;
		Dictionary<string, System.Action<List<object>, string>>
			storageConflictCB;

		public enum TBErr { CANCEL, OTHER }

		public GameLib(int commId, NComm nComm) : base(commId, nComm)
		{
		}

		/// <summary>
		/// Registering the same name again replaces both the data callback and the conflict
		/// callback.
		/// </summary>
		public void setSavedGameCB(string name, System.Action<string, bool, string, bool> cb,
			System.Action<List<object>, string> conflictCB)
		{
			// Both dictionaries are created together, so checking storageDataCB alone also
			// guarantees storageConflictCB exists.
			if (storageDataCB == null) {
				storageDataCB = new Dictionary<string, System.Action<string, bool, string, bool>>();
				storageConflictCB = new Dictionary<string, System.Action<List<object>, string>>();
			}
			storageDataCB[name] = cb;
			storageConflictCB[name] = conflictCB;
		}

		/**
			Check if cloud storage and turn-base multiplayer games are 
			available. Availability depends on the accound settings in
			the Google Play Game Services developer console.
			
		    \param cb - arg: isAvailable
		 */
		public void isAvailable(System.Action<bool> cb)
		{
			int rid = addCallbacks(cb);
			send(IS_AVAILABLE, rid);
		}

		public UserInfo getUserInfo()
		{
			return currentUser;
		}

		/** Perform initial login. 
			\param loginStatus - login status 'arg1' (one of LOGIN_STATUS constants), forcedSign flag 'arg2', previous user info 'arg3', 
				flag 'arg4' indicates if google+ user info has been set or not
			\param photoSize - if not PHOTO_SIZE_NONE client will request to get player photo.
		*/
		public void initLogin(System.Action<int, bool, UserInfo, bool> loginStatus, int photoSize)
		{
			this.loginStatus = loginStatus;
			// photoSize goes in arg1. With PHOTO_SIZE_NONE (0) the native side is asked for no
			// player photo.
			send(INIT_LOGIN, 0, photoSize, 0, null);
		}

		/** Perform log-in if first attempt fails. */
		public void authenticateUser()
		{
			send(AUTH_USER, 0);
		}

		public void logoutUser()
		{
			send(LOGOUT_USER, 0);
		}

		/** Show players invitation dialog. 
			\param message - to be passed to invited people; null if not specified.
			\param onSuccess - called if the game is created successfully; client receive this game by 'onTurnBasedMatchReceived'.
			\param onError - called if the creation attempt failed.
			\param group - group range
			\param mask - bit parity mask for group membership.
		*/
		public void createTurnBasedGame(int minPlayers, int maxPlayers, string message, uint group, 
										uint mask, List<object> ids,
										System.Action<GameLib, TBGameInfo> onSuccess,
										System.Action<GameLib, TBErr> onError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["gr"] = group;
			data["ms"] = mask;
			// The optional keys are left out entirely when null, rather than sent with null
			// values.
			if (ids != null) {
				data["ids"] = ids;
			}
			if (message != null) {
				data["msg"] = message;
			}
			int rid = addCallbacks(onSuccess, onError);
			// minPlayers and maxPlayers travel in arg1 and arg2. group and mask travel in the
			// data.
			send(CREATE_TB_GAME, rid, minPlayers, maxPlayers, data);
		}

		/** Rematch a game.
			\param onSuccess - arg: the rematched game.
			\param onError - called if the rematch failed.
		*/
		public void rematch(string gameId,
						System.Action<TBGameInfo> onSuccess, 
						System.Action onError)
		{
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["g"] = gameId;
            
			int rid = addCallbacks(onSuccess, onError);
			send(TB_REMATCH, rid, 0, 0, data);
		}

        public void loadTurnBasedGames(System.Action<GameLib, List<TBGameInfo>> onLoadTBSuccess,
										System.Action<GameLib, TBErr> onLoadTBError)
        {
			int rid = addCallbacks(onLoadTBSuccess, onLoadTBError);
			send(LOAD_GAMES, rid);
        }

		/** Get user info for specified users.
			\onPlayerInfoSucecess - user info result callback.
			\onPlayerInfoError - called in case of failure.
		*/
		public void getPlayerInfo(List<string> playerIds, int photoSize, 
								  System.Action<List<UserInfo>> onPlayerInfoSuccess, 
								  System.Action<GameLib, TBErr> onPlayerInfoError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("i", playerIds);
			int rid = addCallbacks(onPlayerInfoSuccess, onPlayerInfoError);
			send(GET_PLAYER_INFO, rid, photoSize, 0, data);
		}

		/** Get TB game data. 
			\param onGameDataSuccess - arg: game data.
			\param onGameDataError - called in case of failure.
		 */
		public void getTBGameData(string gameId, System.Action<byte[]> 
								  onGameDataSuccess, 
								  System.Action<GameLib, TBErr> onGameDataError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("i", gameId);
			int rid = addCallbacks(onGameDataSuccess, onGameDataError);
			send(GET_TB_GAME_DATA, rid, 0, 0, data);
		}

		/** Send a move message to the game.
			\param onTBSendSuccess - success callback to handle the resulting 
					game object.
			\param onTBSendError - called if the operation couldn't be finished successfully.
		*/
		public void tbSendMove(string gameId, List<int> nextParticipants, 
							   long timeout, string message,
							   byte[] moveData, 
							   System.Action<TBGameInfo> onTBSendSuccess,
							   System.Action onTBSendError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["g"] = gameId;
			data["n"] = nextParticipants;
			data["t"] = timeout;
			// md is base64 encoded
			data["md"] = Convert.ToBase64String(moveData);
			if (message != null) {
				data["ms"] = message;
			}
			int rid = addCallbacks(onTBSendSuccess, onTBSendError);
			send(TB_SEND_MOVE, rid, data);
		}

		/** End current match.
		*/
		public void tbEndMatch(string gameId, 
								byte[] gameData,
								string message,
								List<int> playerStates, 
								System.Action<TBGameInfo> onTBEndSuccess,
								System.Action onTBEndError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["g"] = gameId;
			// gameData must not be null, for the same reason as moveData in tbSendMove.
			data["gd"] = Convert.ToBase64String(gameData);
			data["p"] = playerStates;
			if (message != null) {
				data["ms"] = message;
			}
			int rid = addCallbacks(onTBEndSuccess, onTBEndError);
			send(TB_END_MATCH, rid, data);
		}

		/** Send nudge to the specified not-turn participants. 
			\param onStatus - status: true on success; false on failure.
		*/
		public void tbNudge(string gameId, List<int> players, string message, System.Action<bool> onStatus)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["g"] = gameId;
			data["p"] = players;
			data["m"] = message;
			int rid = addCallbacks(onStatus);
			send(TB_NUDGE, rid, data);
		}

		/** Respond to the invite.
		 */
		public void tbRespInvite(string gameId, bool accept, 
								 System.Action<TBGameInfo> onSuccess, 
							     System.Action onError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["g"] = gameId;

			int rid = addCallbacks(onSuccess, onError);
			// The accept flag travels in arg1 as 1 or 0, as TB_RESP_INVITE expects.
			send(TB_RESP_INVITE, rid, accept?1:0, 0, data);
		}

		/** Remove the specified game from game list.
			\param onSuccess - called upon successfull response from the server.
			\param onError - called in case of error.
		*/
		public void removeGame(string gameId, System.Action onSuccess, System.Action onError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["g"] = gameId;

			int rid = addCallbacks(onSuccess, onError);
			send(TB_REMOVE_GAME, rid, 0, 0, data);
		}

		/** Quit out of turn; this takes current local player out of the game (this can be done even when it is not local participant's turn).
			\param outcome - one of { PLAYER_OUT_WON, PLAYER_OUT_LOST, PLAYER_OUT_TIE }.
			\param onSuccess - called upon successfull response from the server.
			\param onError - called in case of error.
		*/
		public void quitOutOfTurn(string gameId,
								int outcome, System.Action onSuccess, System.Action onError)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["g"] = gameId;

			int rid = addCallbacks(onSuccess, onError);
			// outcome goes in arg1 and should be one of the PLAYER_OUT_ values 1 to 3.
			send(TB_QUIT_OUT, rid, outcome, 0, data);		
		}

		/** Load friend list; on success the result is an empty list
		 if there are no friends. */
		public void loadFriends(System.Action<List<string>> onSuccess, System.Action onError)
		{
			int rid = addCallbacks(onSuccess, onError);
			send(LOAD_FRIENDS, rid, 0, 0, null);
		}

		/** Send friends request. */
		public void friendsRequest(List<string> ids, System.Action onFinished)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["f"] = ids;
			int rid = addCallbacks(onFinished);
			send(FRIENDS_REQUEST, rid, 0, 0, data);
		}

		public void setScore(string leaderboardId, int score)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["l"] = leaderboardId;
			// No callback is registered, so request id 0 is sent and the score travels in arg1.
			send(SET_SCORE, 0, score, 0, data);		
		}

		public void getScoreForLocalPlayer(string leaderboardId, bool friends,
										   System.Action<Score, bool> onScore)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["l"] = leaderboardId;
			int rid = addCallbacks(onScore);
			send(GET_SCORE, rid, friends?1:0, 0, data);
		}

		/** Show scores for the current leaderboard. */
		public void showScores(string leaderboardId)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["l"] = leaderboardId;
			send(SHOW_SCORES, 0, 0, 0, data);
		}

		public void loadAchievements(System.Action<List<Achievement>> cb)
		{
			int rid = addCallbacks(cb);
			send(LOAD_ACHIEVEMENTS, rid, 0, 0, null);
		}

		public void reportAchievement(string aId, int percent, System.Action<bool> cb)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["a"] = aId;
			data["p"] = percent;
			int rid = addCallbacks(cb);
			send(REPORT_ACHIEVEMENT, rid, 0, 0, data);
		}

		/** Speicified leaderboard best score with the highest rank for the current player from friends.
		*/
		public void getFriendsBestScore(string leaderboardId,
										   System.Action<Score, bool> cb)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["l"] = leaderboardId;
			int rid = addCallbacks(cb);
			send(GET_FRIENDS_BEST_SCORE, rid, 0, 0, data);
		}

		/** Show player achievements. 
		*/
		public void showAchievements(System.Action<bool> cb)
		{
			int rid = addCallbacks(cb);
			send(SHOW_ACHIEVEMENTS, rid);
		}

		/** Get scores of the specified leaderboard.
			\param friends - if true retrieve leader-board scores of the current players from her friends 
				otherwise - global.
			\param skip - leader-board position (use 0 for the first batch of scores)
			\param limit - score count for result
			\param cb - callback args: status (if false, the response couldnt be received from the server),
				hasMore flag, score records
		*/
		public void getScores(string leaderboardId, bool friends, int skip, 
							  int limit, System.Action<bool, bool, List<Score>> cb)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["l"] = leaderboardId;
			// The friends scope travels in the data dictionary because arg1 and arg2 already carry
			// skip and limit. For example, skip 0 and limit 25 requests the first 25 scores.
			dict["f"] = friends?"f":"";
			int rid = addCallbacks(cb);
			send(GET_SCORES, rid, skip, limit, dict);		
		}

		/** Load saved game by the specified name. 
			\param name - saved data base name.
		 */
		public void loadStorageData(string name)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["n"] = name;
			send(GET_STORAGE_DATA, 0, 0, 0, dict);
		}

		/** Store game data by the specified save name.
			\param name - name of the dataset.
			\param sData - data string to be saved.
			\param resolve - to be used in the storage conflict resolution callback.
		*/
		public void setStorageData(string name, string sData, bool resolve, System.Action<bool> cb)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["n"] = name;
			dict["s"] = sData;
			int rid = addCallbacks(cb);
			send(SET_STORAGE_DATA, rid, resolve?1:0, 0, dict);		
		}

		public void showUserProfile(string id)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["u"] = id;
			send(SHOW_USER_PROFILE, 0, dict);
		}

		/** Check if cloud storage is available.
			\param cb - callback receives boolean status argument.
		*/
		public void isCloudStorageAvailable(Action<bool> cb)
		{
			int rid = addCallbacks(cb);
			send(IS_STORAGE_AVAILABLE, rid, 0, 0, null);
		}

        public void sendEvent(string name, Dictionary<string, object> dimensions, Dictionary<string, object> measurements, int inc)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["n"] = name;
            dict["d"] = dimensions;
            dict["m"] = measurements;
            // inc goes in arg1 as the increment for the event. No callback is registered.
            send(SEND_EVENT, 0, inc, 0, dict);
        }
        
        /** set presence */
        public void setPresence(bool activeInTitle, string pId, List<string> tokens)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["p"] = pId;
            dict["t"] = tokens;
            // Presence travels in arg1 as 1 or 0. No reply is handled for it.
            send(SET_PRESENCE, 0, activeInTitle?1:0, 0, dict);
        }

		/// <summary>
		/// Most replies treat arg1 == STATUS_YES as success. Replies not listed in the switch
		/// are ignored.
		/// </summary>
		public override void handleCommand (int command, int reqId, int arg1, int arg2, Dictionary<string,object> data)
		{
			switch(command) {
			case R_LOGIN:
				loginResult(arg1, data, arg2 == 1);
				break;
			case R_CREATE_TB_GAME:
				onTBGameResult(arg1, reqId, data);
				break;
			case R_LOAD_GAMES:
				onLoadGames(data, arg1, reqId);
				break;
			case R_GET_PLAYER_INFO:
				onGetPlayerInfo(data, arg1, reqId);
				break;
			case R_GET_TB_GAME_DATA:
				onTBGetGameData(data, arg1, reqId);
				break;
			case R_TB_SEND_MOVE:
				onTBSendMove(arg1, reqId, data);
				break;
			case R_TB_TURN_EVENT:
				onTBTurnEvent(data, (arg1==1));
				break;
			case R_TB_END:
				onTBEnd(data);
				break;
			case R_TB_END_MATCH:
				onTBEndMatch(arg1, reqId, data);
				break;
			case R_TB_REQUEST_MATCH:
				onTBRequestMatch(data);
				break;
			case R_TB_NUDGE:
				onTBNudge(arg1 == STATUS_YES, reqId);
				break;
			case R_TB_RESP_INVITE:
				onTBRespInvite(arg1 == STATUS_YES, reqId, data);
				break;
			case R_TB_REMATCH:
				onTBRematch(arg1 == STATUS_YES, reqId, data);
				break;
			case R_TB_REMOVE_GAME:
				onTBRemoveGame(arg1 == STATUS_YES, reqId);
				break;
			case R_TB_QUIT_OUT:
				onTBQuitOut(arg1 == STATUS_YES, reqId);
				break;
			case R_LOAD_FRIENDS:
				onFriendsLoaded(arg1 == STATUS_YES, reqId, data);
				break;
			case R_FRIENDS_REQUEST:
			{
				// onFinished is called whatever the outcome, because arg1 is not examined for this
				// reply.
				System.Action onComplete = getCallback<System.Action>(reqId, 0);
				onComplete();
				break;
			}
			case R_GET_SCORE:
				onGetScore(data, arg1 == STATUS_YES, reqId);
				break;
			case R_LOAD_ACHIEVEMENTS:
				onLoadAchievements(reqId, arg1 == STATUS_YES, data);
				break;
			case R_GET_FRIENDS_BEST_SCORE:
				onGetFriendsBestScore(data, arg1 == STATUS_YES, reqId);
				break;
			case R_REPORT_ACHIEVEMENT:
			{
				System.Action<bool> cb = getCallback<System.Action<bool>>(reqId, 0);
				cb(arg1 == STATUS_YES);
				break;
			}
			case R_SHOW_ACHIEVEMENTS:
			{
				System.Action<bool> cb = getCallback<System.Action<bool>>(reqId, 0);
				cb(arg1 == STATUS_YES);
				break;
			}
			case R_IS_AVAILABLE:
			{
				System.Action<bool> onInfo = getCallback<System.Action<bool>>(reqId, 0);
				onInfo(arg1 == STATUS_YES);
				break;
			}
			case R_GET_SCORES:
				onGetScores(data, reqId, arg1 == STATUS_YES, arg2 == 1);
				break;
			case R_GET_STORAGE_DATA:
				onGetStorageData(data, arg1 == STATUS_YES, arg2 == 1);
				break;
			case R_RESOLVE_STORAGE_CONFLICT:
				onResolveStorageConflict(data);
				break;
			case R_SET_STORAGE_DATA:
			{
				System.Action<bool> cb = getCallback<System.Action<bool>>(reqId, 0);
				// When the native side answers with the VOID_RETURN sentinel in arg1, the caller's
				// callback is not invoked at all. Otherwise arg1 == STATUS_YES means the save
				// succeeded.
				if (arg1 != VOID_RETURN) 
					cb(arg1 == STATUS_YES);
				break;
			}
            case R_IS_STORAGE_AVAILABLE:
            {
				System.Action<bool> cb = getCallback<System.Action<bool>>(reqId, 0);
                cb(arg1 == STATUS_YES);
                break;
            }
			}
		}

		void loginResult(int ls, Dictionary<string,object> data, bool forcedSign)
		{
			// Captured before currentUser is overwritten, so the callback gets the prior user.
			// This is null on the first login and after any failed login.
			UserInfo previous = currentUser;
			// hasValidProfile depends only on whether the reply carries the "z" key, not on the
			// login status. A failed login with a null payload reports false.
			bool hasValidProfile = data != null && data.ContainsKey("z");
			if (ls == STATUS_YES) {
				UserInfo userInfo = new UserInfo(data);
				// A repeat login by the same account id only refreshes the cached UserInfo and
				// returns early, so loginStatus is not called again; it fires only for a first
				// login, a change of account, or a failed login.
				if (currentUser != null && currentUser.id.Equals(userInfo.id)) {
					currentUser = userInfo;
					return;
				}
				currentUser = userInfo;
			} else {
				// Any status other than STATUS_YES, including LOGIN_NO, clears the cached user, so
				// getUserInfo returns null until the next successful login.
				currentUser = null;
			}
			// loginStatus is invoked without a check, so initLogin must have stored a callback
			// before any R_LOGIN reply arrives.
			loginStatus(ls, forcedSign, previous, hasValidProfile);
		}

		/// <summary>
		/// Callback slot 0 is the success callback and slot 1 the error callback, matching the
		/// order passed to addCallbacks in createTurnBasedGame. A type other than the three handled
		/// values invokes neither.
		/// </summary>
		void onTBGameResult(int type, int reqId, Dictionary<string, object> data)
		{
			switch(type) {
			// Cancellation gets its own code (3) beside STATUS_YES (1) and STATUS_NO (2), so the
			// caller can tell a dismissed dialog from a real failure.
			case MATCH_CANCEL:
			{
				System.Action<GameLib, TBErr> err = 
					getCallback<System.Action<GameLib, TBErr>>(reqId, 1);
				err(this, TBErr.CANCEL);
				break;
			}
			case STATUS_NO:
			{
				System.Action<GameLib, TBErr> err =
					getCallback<System.Action<GameLib, TBErr>>(reqId, 1);
				err(this, TBErr.OTHER);
				break;
			}
			case STATUS_YES:
			{
				System.Action<GameLib, TBGameInfo> onSuccess = 
					getCallback<System.Action<GameLib, TBGameInfo>>(reqId, 0);
				onSuccess(this, new TBGameInfo(data));
				break;
			}
			}					
		}

		void onLoadGames(Dictionary<string, object> data, int type, int reqId)
		{
			switch(type) {
			case STATUS_YES:
			{
				// A successful reply with no payload yields an empty game list, so the success
				// callback never receives null.
				if (data != null) {
					List<object> a = (List<object>) data["m"];
					List<TBGameInfo> infos = new List<TBGameInfo>(a.Count);
					foreach (object e in a) {
						Dictionary<string, object> record = (Dictionary<string, object>) e;
						infos.Add(new TBGameInfo(record));
					}
					System.Action<GameLib, List<TBGameInfo>> onLoadSuccess = 
						getCallback<System.Action<GameLib, List<TBGameInfo>>>(reqId, 0);
					onLoadSuccess(this, infos);
				} else {
					System.Action<GameLib, List<TBGameInfo>> onLoadSuccess = 
						getCallback<System.Action<GameLib, List<TBGameInfo>>>(reqId, 0);
					onLoadSuccess(this, new List<TBGameInfo>());
				}
				break;
			}
			case STATUS_NO:
			{
				System.Action<GameLib, TBErr> err = 
					getCallback<System.Action<GameLib, TBErr>>(reqId, 1);
				err(this, TBErr.OTHER);						
				break;
			}
			}
		}

		void onGetPlayerInfo(Dictionary<string, object> data, int type, int reqId)
		{
			// Every status other than STATUS_YES is reported as TBErr.OTHER.
			if (type == STATUS_YES) {
				List<object> a = (List<object>) data["u"];
				List<UserInfo> infos = new List<UserInfo>();
				foreach (object e in a) {
					Dictionary<string, object> record = (Dictionary<string, object>) e;
					infos.Add(new UserInfo(record));
				}
				System.Action<List<UserInfo>> onInfoSuccess = 
					getCallback<System.Action<List<UserInfo>>>(reqId, 0);
				onInfoSuccess(infos);
			} else {
				System.Action<GameLib, TBErr> err = 
					getCallback<System.Action<GameLib, TBErr>>(reqId, 1);
				err(this, TBErr.OTHER);
			}
		}

		void onTBGetGameData(Dictionary<string, object> data, int type, int reqId)
		{
			if (type == STATUS_YES) {
				string md = (string) data["d"];
				byte[] moveData = null;
				// we would base64 decode the incoming value
				if (md != null) {
					moveData = Convert.FromBase64String(md);
				}
				System.Action<byte[]> onDataSuccess = 
						getCallback<System.Action<byte[]>>(reqId, 0);
				onDataSuccess(moveData);				
			} else {
				System.Action<GameLib, TBErr> err = 
					getCallback<System.Action<GameLib, TBErr>>(reqId, 1);
				err(this, TBErr.OTHER);						
			}
		}

		void onTBSendMove(int type, int reqId, Dictionary<string, object> data)
		{
			if (type == STATUS_YES) {
				System.Action<TBGameInfo> onSuccess = 
						getCallback<System.Action<TBGameInfo>>(reqId, 0);
				onSuccess(new TBGameInfo(data));				
			} else {
				System.Action onError = getCallback<System.Action>(reqId, 1);
				onError();
			}
		}

		void onTBTurnEvent(Dictionary<string, object> data, bool becameActive)
		{
		}

		/** Game terminated with quit, lose, win or tie outome. */
		void onTBEnd(Dictionary<string, object> data)
		{
		}

		void onTBEndMatch(int type, int reqId, Dictionary<string, object> data)
		{
			if (type == STATUS_YES) {
				System.Action<TBGameInfo> onSuccess
					= getCallback<System.Action<TBGameInfo>>(reqId, 0);
				onSuccess(new TBGameInfo(data));
			} else {
				System.Action onError = getCallback<System.Action>(reqId, 1);
				onError();
			}
		}

		void onTBRequestMatch(Dictionary<string, object> data)
		{
		}

		void onTBNudge(bool state, int reqId)
		{
			System.Action<bool> onStatus
				= getCallback<System.Action<bool>>(reqId, 0);
			onStatus(state);
		}

		void onTBRespInvite(bool isOK, int reqId, Dictionary<string, object> data)
		{
			if (isOK) {
				// A successful reply without the "i" key hands null to onSuccess, so the success
				// callback must accept a null game.
				if (data != null && data.ContainsKey("i")) {
					System.Action<TBGameInfo> onSuccess 
						= getCallback<System.Action<TBGameInfo>>(reqId, 0);
					onSuccess(new TBGameInfo(data));
				} else {
					System.Action<TBGameInfo> onSuccess 
						= getCallback<System.Action<TBGameInfo>>(reqId, 0);
					onSuccess(null);					
				}
			} else {
				System.Action onError = getCallback<System.Action>(reqId, 1);
				onError();
			}
		}

		void onTBRematch(bool isOK, int reqId, Dictionary<string, object> data)
		{
			if (isOK) {
				System.Action<TBGameInfo> onSuccess = 
						getCallback<System.Action<TBGameInfo>>(reqId, 0);
				onSuccess(new TBGameInfo(data));
			} else {
				System.Action onError = getCallback<System.Action>(reqId, 1);
				onError();
			}
		}

		void onTBRemoveGame(bool isOK, int reqId)
		{
			if (isOK) {
				System.Action onSuccess = 
						getCallback<System.Action>(reqId, 0);
				onSuccess();
			} else {
				System.Action onError = getCallback<System.Action>(reqId, 1);
				onError();
			}
		}

		void onTBQuitOut(bool isOK, int reqId)
		{
			if (isOK) {
				System.Action onSuccess = 
						getCallback<System.Action>(reqId, 0);
				onSuccess();
			} else {
				System.Action onError = getCallback<System.Action>(reqId, 1);
				onError();
			}
		}

		void onFriendsLoaded(bool isOK, int reqId, Dictionary<string, object> data)
		{
			if (isOK) {
				List<object> f = (List<object>) data["f"];
				List<string> friends;
				// A missing or empty friend list becomes an empty list, never null. The "f" key
				// itself must still be present in the reply.
				if (f != null && f.Count > 0) {
					friends = new List<string>(f.Count);
					foreach (object e in f) {
						friends.Add((string) e);
					}
				} else {
					friends = new List<string>();
				}
				System.Action<List<string>> onSuccess = 
						getCallback<System.Action<List<string>>>(reqId, 0);				
				onSuccess(friends);
			} else {
				System.Action onError = getCallback<System.Action>(reqId, 1);
				onError();
			}
		}

		void onGetScore(Dictionary<string, object> data, bool status,
						int reqId)
		{
			Score value = null;
			// With status true but no payload, the callback receives a null Score together with
			// status true.
			if (status && data != null) {
				value = new Score(data);
			}
			System.Action<Score, bool> onScore 
				= getCallback<System.Action<Score, bool>>(reqId, 0);
			onScore(value, status);
		}

		void onLoadAchievements(int reqId, bool status, Dictionary<string, object> data)
		{
			// Failure is reported through the same callback with null, while success with no
			// achievements yields an empty list. Callers use null to tell the two apart.
			if (!status) {
				System.Action<List<Achievement>> onSuccess =
						getCallback<System.Action<List<Achievement>>>(reqId, 0);
				onSuccess(null);
				return;
			}
			List<Achievement> result = new List<Achievement>();
			List<object> list = (List<object>) data["l"];
			foreach (object e in list) {
				result.Add(new Achievement((Dictionary<string, object>)e));
			}

			System.Action<List<Achievement>> onResult =
				getCallback<System.Action<List<Achievement>>>(reqId, 0);
			onResult(result);
		}

		void onGetFriendsBestScore(Dictionary<string, object> data, bool status,
								   int reqId)
		{
			Score value = null;
			// value stays null whenever status is false, so the callback gets null and false
			// together.
			if (status) {
				value = new Score(data);
			}
			System.Action<Score, bool> onScore 
				= getCallback<System.Action<Score, bool>>(reqId, 0);
			onScore(value, status);
		}

		void onGetScores(Dictionary<string, object> data, int reqId, 
						 bool status, bool hasMore)
		{
			// records stays null on failure. hasMore comes from arg2 and is passed through
			// unchanged either way.
			List<Score> records = null;
			if (status) {
				List<object> list = (List<object>) data["l"];
				records = new List<Score>(list.Count);
				foreach (object e in list) {
					records.Add(new Score((Dictionary<string, object>) e));
				}
			}
			System.Action<bool, bool, List<Score>> onList 
				= getCallback<System.Action<bool, bool, List<Score>>>(reqId, 0);
			onList(status, hasMore, records);
		}

		/// <summary>
		/// Storage replies are routed by save name, not by request id. loadStorageData sends
		/// request id 0, so its result only reaches a callback registered through setSavedGameCB
		/// for the same name.
		/// </summary>
		void onGetStorageData(Dictionary<string, object> data, bool isOK, bool dataNotChanged)
		{
			// The payload must contain "n" and "i". The indexer throws KeyNotFoundException if
			// either key is absent.
			string name = (string) data["n"];
			System.Action<string, bool, string, bool> cb;
			// Replies for a name with no registered callback are dropped silently, as are all
			// replies if setSavedGameCB was never called.
			if (storageDataCB == null || !storageDataCB.TryGetValue(name, out cb)) {
				return;
			}
			object dt;
			string id = (string) data["i"];
			// A missing "s" key is passed on as null data. Callers must handle a null string even
			// when isOK is true.
			if (data.TryGetValue("s", out dt)) {
				cb((string) dt, isOK, id, dataNotChanged);
			} else {
				cb(null, isOK, id, dataNotChanged);
			}
		}

		void onResolveStorageConflict(Dictionary<string, object> data)
		{
			string name = (string) data["n"];
			System.Action<List<object>, string> cb;
			// Conflict replies follow the same name-based routing as storage data. An unregistered
			// name means the conflict is ignored here.
			if (storageConflictCB == null || !storageConflictCB.TryGetValue(name, out cb)) {
				return;
			}
			cb((List<object>) data["l"], (string) data["i"]);
		}
	}
}
