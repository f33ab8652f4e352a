/*
 * Static HTTP client for the game server that builds POST forms, optionally encrypts their fields,
 * sends them and turns each reply into a RequestResponse for a callback. Public calls such as
 * login, getDate and the world-boss and gift-code methods build KeyValue lists and pass them to
 * submitRequest, which composes the URL and form. sendRequest then posts the form and, once it
 * completes, hands it to handleResponse, which decrypts and parses the reply. The calls share the
 * static state connected, FreeData.playerId and the server-time anchor. Player-scoped calls log in
 * first when connected is false, so login must succeed before they reach the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using Utilities.Common;
using IdleDefense;
using SimpleJSON;

using System;

namespace IdleDefense
{
	public class RServer
	{
		// The game server: the GAME_SERVER_URL setting names it; without it, this machine.
		public static readonly string URL_MAIN = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/semi_heroes_frontend";
		/// <summary>
		/// Sub-paths under URL_MAIN; submitRequest appends them and then two 0/1 segments for
		/// request and response encryption.
		/// </summary>
		public const string URL_CHECK_GIFT_CODE = "player/checkGiftCode";
		public const string URL_CLAIM_GIFT_CODE = "player/claimGiftCode";
		public const string URL_USE_GIFT_CODE = "player/useGiftCode";
		public const string URL_LOGIN = "player/autologin";
		public const string URL_GAME_CONFIG = "index/getConfig";
		public const string URL_GAME_CONFIG_NEW = "index/getConfigKeyValues";
		public const string URL_GET_DATE = "index/getdate";
		public const string URL_GET_UTC_DATE = "index/getgmdate";
		public const string URL_WB_LEADERBOARD_GET_TOP = "event_world_boss/getLeaderboardTop";
		public const string URL_WB_LEADERBOARD_GET_ARROUND = "event_world_boss/getLeaderboardAround";
		public const string URL_WB_LEADERBOARD_GET_PLAYER = "event_world_boss/getLeaderboardPlayer";
		public const string URL_WB_POST_SCORE = "event_world_boss/postScore";
		public const string URL_WB_GET_CURRENT_EVENT = "event_world_boss/getCurrentEvent";
		public const string URL_WB_GET_EVENT = "event_world_boss/getEvent";
		public const string URL_WB_GET_REWARD = "event_world_boss/getReward";
		public const string URL_WB_CLAIM_REWARD = "event_world_boss/claimReward";
		public const string URL_WB_GET_ALL_REWARDS = "event_world_boss/getAllRewards";

		/// <summary>
		/// Shared by every request: it encrypts outgoing field names and values when pEncryptIn is
		/// set and decrypts reply text when pEncryptOut is set.
		/// </summary>
		private static GameEncryption encryption = new GameEncryption (new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 });
		/// <summary>
		/// Server time parsed by getDate; null until the first successful parse, which makes
		/// getCurrentTime return null.
		/// </summary>
		private static DateTime? mStartSeverTime = null;

		/// <summary>
		/// Set true after a successful login; the player-scoped wb and gift-code methods check it
		/// to decide whether to log in before sending.
		/// </summary>
		public static bool connected;

		/// <summary>
		/// Time.unscaledTime at the moment mStartSeverTime was set, the anchor getCurrentTime
		/// measures elapsed seconds from; unscaled time ignores Time.timeScale, so pauses or slow
		/// motion do not skew it.
		/// </summary>
		private static float mStartUnscaledTime;

		[System.Serializable]
		public class KeyValue
		{
			public string key;
			public string value;
			public KeyValue(string pKey, string pValue)
			{
				key = pKey;
				value = pValue;
			}
		}

		[System.Serializable]
		public class RequestResponse
		{
			/// <summary>
			/// Stage code: 1 transport error, 2 decrypting, 3 JSON parsed, 4 reply contains "Fatal
			/// error", 0 when parsing finishes; if an exception interrupts, it keeps the stage
			/// reached.
			/// </summary>
			public int breakPoint;

			/// <summary>
			/// True when a reply arrived at all, even if that reply is an error.
			/// </summary>
			public bool sendSuccess;

			public string text;

			/// <summary>
			/// True on transport failure, a non-200 status, a "Fatal error" body, a JSON "result"
			/// of "error", or an exception while handling.
			/// </summary>
			public bool error;

			public string message;
		}

		/// <summary>
		/// Raised by getDate with the parsed server time.
		/// </summary>
		public static System.Action<DateTime> onReceivedServerTime;

		/// <summary>
		/// Raised after login stores the player id and sets connected.
		/// </summary>
		public static System.Action onPlayerLogged;

		/// <summary>
		/// Guards getDate so only one date request is in flight; a call made meanwhile returns
		/// without raising its callback.
		/// </summary>
		static bool mCheckingDate;


        /// <summary>
        /// URLs of requests sent but not yet handled; a URL appears once per pending request, so
        /// duplicates are counted.
        /// </summary>
        private static List<string> mWaitingRequests = new List<string>();

		/// <summary>
		/// Posts to {URL_MAIN}/index through submitRequest2, with no 0/1 segments and no
		/// encryption, and reports true when the response has no error.
		/// </summary>
		public static void checkConnection(Action<bool> pOnFinished)
		{
			string _url = string.Format ("{0}/{1}", URL_MAIN, "index");
			submitRequest2 (_url, null, e => {
				pOnFinished.Raise (!e.error);
			}, false, false);
		}

		/// <summary>
		/// Fetches the server date unencrypted. On a reply, it stores the date and the
		/// unscaled-time anchor when the text parses, then always starts the config fetch. On a
		/// transport failure it raises false and tries again every 10 seconds, raising the callback
		/// once per failed attempt.
		/// </summary>
		public static void getDate(Action<bool> pOnFinished = null)
		{
			if (mCheckingDate)
				return;

			mCheckingDate = true;

			submitRequest (URL_GET_DATE, null, e => {

				mCheckingDate = false;

				if (e.sendSuccess) {
					DateTime date;
					bool result = false;
					// A reply that does not parse as a date raises false and is not retried, but
					// the config fetch still runs.
					if (DateTime.TryParse (e.text, out date)) {
						RServer.mStartSeverTime = date;
						mStartUnscaledTime = Time.unscaledTime;

						result = true;

						onReceivedServerTime.Raise (mStartSeverTime.Value);
					}

					pOnFinished.Raise(result);

					checkGameConfig2 (null);
					return;
				} else {
					//Check again after 10 seconds
					pOnFinished.Raise(false);

					WaitUtil.Start (10f, (elapsedOffset)=> {
						getDate(pOnFinished);
					});
				}
			}, false, false);
		}

		/// <summary>
		/// Needs a platform user id; without one it fails at once. It sends the id, platform, email
		/// and display name encrypted both ways, then reads "id_player" from the first JSON element
		/// into FreeData.playerId. Only a transport failure schedules another attempt after 20
		/// seconds, and only when pTryAgain is set; the retries keep it set, so they continue until
		/// a reply arrives.
		/// </summary>
		public static void login(Action<bool> pOnFinished = null, bool pTryAgain = true)
		{
			if (GPlayManager.hasUserId) {
				List<KeyValue> keyValue = new List<KeyValue> ();
				keyValue.Add (new KeyValue ("playServiceId", GPlayManager.userId));
				keyValue.Add (new KeyValue ("platform", Application.platform.ToString ()));
				keyValue.Add (new KeyValue ("email", GPlayManager.email));
				keyValue.Add (new KeyValue ("displayName", GPlayManager.userName));
				submitRequest (URL_LOGIN, keyValue, e => {
					if (e.sendSuccess) {
						try {
							if (!e.error) {
								// JSON errors and a missing element end in the catch below, which
								// logs the exception with the raw text and raises false.
								JSONNode node = JSON.Parse (e.text);
								if (node != null) {
									connected = true;
									FreeData.playerId = node [0].GetInt ("id_player");

									pOnFinished.Raise (true);
									onPlayerLogged.Raise ();
								} else {
									pOnFinished.Raise (false);
								}
							} else {
								Debug.LogError ("RServer:Login " + e.message);
								pOnFinished.Raise (false);
							}
						} catch (Exception ex) {
							Debug.LogError ("RServer:Login " + ex.ToString () + "\n" + e.text);
							pOnFinished.Raise (false);
						}
					} else {
						Debug.LogError ("RServer:Login Could not connect to server!");
						pOnFinished.Raise (false);

						if (pTryAgain) {
							WaitUtil.Start (20f, offset => {
								login (pOnFinished, true);
							});	
						}
					}
				}, true, true);
			} else {
				pOnFinished.Raise (false);
			}
		}

		/// <summary>
		/// Loads the key-value config into ServerConfig. A transport failure only logs, so the
		/// callback is not raised in that case.
		/// </summary>
		static void checkGameConfig2(Action<bool> pOnFinished)
		{
			submitRequest (URL_GAME_CONFIG_NEW, null, e => {
				if (e.sendSuccess)
				{
					try {
						if (!e.error) {
							ServerConfig.InitConfig (e.text);

							pOnFinished.Raise (true);
						} else {
							Debug.LogError (e.message);
							pOnFinished.Raise (false);
						}
					} catch (Exception) {
						pOnFinished.Raise(false);
					}
				}
				else 
				{
					Debug.LogError("Could not connect to server!");
				}
			}, true, true);
		}

		/// <summary>
		/// When not connected, it makes a single login attempt (pTryAgain false); a failed login
		/// raises (false, null) and skips the post.
		/// </summary>
		public static void wbPostScore(int pEventId, BigNumberAlpha pScore, Action<bool, Server.WBLeaderboardResult> pOnFinished)
		{
			if (!connected) {
				login (logged => {
					if (!logged)
						pOnFinished.Raise (false, null);
					
					if (logged) {
						_wbPostScore (pEventId, FreeData.playerId, pScore, pOnFinished);
					}
				}, false);
			} else {
				_wbPostScore (pEventId, FreeData.playerId, pScore, pOnFinished);
			}
		}

		/// <summary>
		/// Sends the score as its readable value plus its power, encrypted in but with a plain
		/// reply, and returns the first leaderboard row the reply parses to. An empty or null array
		/// counts as failure.
		/// </summary>
		private static void _wbPostScore(int pEventId, int pPlayerId, BigNumberAlpha pScore, Action<bool, Server.WBLeaderboardResult> pOnFinished)
		{
			List<KeyValue> keyValue = new List<KeyValue> ();
			keyValue.Add (new KeyValue ("eventId", pEventId.ToString()));
			keyValue.Add (new KeyValue ("playerId", pPlayerId.ToString()));
			keyValue.Add (new KeyValue ("scoreReadable", pScore.readableValue.ToString()));
			keyValue.Add (new KeyValue ("scorePow", pScore.pow.ToString()));
			submitRequest (URL_WB_POST_SCORE, keyValue, e => {
				if (!e.error) {
					Server.WBLeaderboardResult[] result = JsonHelper.getJsonArray<Server.WBLeaderboardResult> (e.text);
					if (result != null && result.Length > 0) {
						pOnFinished.Raise (true, result[0]);
					} else {
						pOnFinished.Raise (false, null);
					}
				} else {
					pOnFinished.Raise (false, null);
				}
			}, true, false);
		}

		/// <summary>
		/// Top entries of the event leaderboard; it logs in once first when needed, as wbPostScore
		/// does.
		/// </summary>
		public static void wbGetLeaderboardTop(int pEventId, Action<bool, Server.WBLeaderboardResult[]> pOnFinished)
		{
			if (!connected) {
				login (logged => {
					if (!logged)
						pOnFinished.Raise (false, null);
					
					if (logged) {
						_wbGetLeaderboard (URL_WB_LEADERBOARD_GET_TOP, pEventId, FreeData.playerId, pOnFinished);
					}
				}, false);
			} else {
				_wbGetLeaderboard (URL_WB_LEADERBOARD_GET_TOP, pEventId, FreeData.playerId, pOnFinished);
			}
		}

		/// <summary>
		/// Shared by the top, around and player leaderboard calls, which differ only in pUrl. It
		/// always asks for 20 entries. On success the parsed array is passed through as is, so it
		/// may be empty or null.
		/// </summary>
		private static void _wbGetLeaderboard(string pUrl, int pEventId, int pPlayerId, Action<bool, Server.WBLeaderboardResult[]> pOnFinished)
		{
			List<KeyValue> keyValue = new List<KeyValue> ();
			keyValue.Add (new KeyValue ("total", "20"));
			keyValue.Add (new KeyValue ("eventId", pEventId.ToString()));
			keyValue.Add (new KeyValue ("playerId", pPlayerId.ToString()));
			submitRequest (pUrl, keyValue, e => {
				if (!e.error) {
					Server.WBLeaderboardResult[] result = JsonHelper.getJsonArray<Server.WBLeaderboardResult> (e.text);
					pOnFinished.Raise (true, result);
				} else {
					pOnFinished.Raise (false, null);
				}
			}, true, false);
		}

		/// <summary>
		/// Same flow as wbGetLeaderboardTop against the "around" endpoint.
		/// </summary>
		public static void wbGetLeaderboardAround(int pEventId, Action<bool, Server.WBLeaderboardResult[]> pOnFinished)
		{
			if (!connected) {
				login (logged => {
					if (!logged)
						pOnFinished.Raise (false, null);
					
					if (logged) {
						_wbGetLeaderboard (URL_WB_LEADERBOARD_GET_ARROUND, pEventId, FreeData.playerId, pOnFinished);
					}
				}, false);
			} else {
				_wbGetLeaderboard (URL_WB_LEADERBOARD_GET_ARROUND, pEventId, FreeData.playerId, pOnFinished);
			}
		}

		/// <summary>
		/// Same flow as wbGetLeaderboardTop against the player endpoint.
		/// </summary>
		public static void wbGetLeaderboardPlayer(int pEventId, Action<bool, Server.WBLeaderboardResult[]> pOnFinished)
		{
			if (!connected) {
				login (logged => {
					if (!logged)
						pOnFinished.Raise (false, null);
					
					if (logged) {
						_wbGetLeaderboard (URL_WB_LEADERBOARD_GET_PLAYER, pEventId, FreeData.playerId, pOnFinished);
					}
				}, false);
			} else {
				_wbGetLeaderboard (URL_WB_LEADERBOARD_GET_PLAYER, pEventId, FreeData.playerId, pOnFinished);
			}
		}

		/// <summary>
		/// Needs no login. It uses the default encryption in both directions and yields the first
		/// event of the reply, or null on error or an empty array.
		/// </summary>
		public static void wbCheckEvent(Action<WBEventDefinition> pOnFinished)
		{
			string _url = URL_WB_GET_CURRENT_EVENT;
			submitRequest (_url, null, e => {
				if (!e.error) {
					WBEventDefinition[] result = JsonHelper.getJsonArray<WBEventDefinition> (e.text);
					if (result != null && result.Length > 0) {
						pOnFinished.Raise (result[0]);
					} else {
						pOnFinished.Raise (null);
					}
				} else {
					pOnFinished.Raise (null);
				}
			});
		}

		/// <summary>
		/// Reward lookup for the current player; it logs in once first when needed.
		/// </summary>
		public static void wbGetReward(int pEventId, Action<bool, Server.WBReward[]> pOnFinished)
		{
			if (!connected) {
				login (logged => {
					if (!logged)
						pOnFinished.Raise (false, null);
					
					if (logged) {
						_wbGetReward (pEventId, FreeData.playerId, pOnFinished);
					}
				}, false);
			} else {
				_wbGetReward (pEventId, FreeData.playerId, pOnFinished);
			}
		}

		private static void _wbGetReward(int pEventId, int pPlayerId, Action<bool, Server.WBReward[]> pOnFinished)
		{
			List<KeyValue> keyValue = new List<KeyValue> ();
			keyValue.Add (new KeyValue ("eventId", pEventId.ToString()));
			keyValue.Add (new KeyValue ("playerId", pPlayerId.ToString()));
			submitRequest (URL_WB_GET_REWARD, keyValue, e => {
				if (!e.error) {
					Server.WBReward[] result = JsonHelper.getJsonArray<Server.WBReward> (e.text);
					pOnFinished.Raise (true, result);
				} else {
					pOnFinished.Raise (false, null);
				}
			}, true, false);
		}

		/// <summary>
		/// Same login-then-send flow as wbGetReward, against the claim endpoint.
		/// </summary>
		public static void wbClaimReward(int pEventId, Action<bool, Server.WBReward[]> pOnFinished)
		{
			if (!connected) {
				login (logged => {
					if (!logged)
						pOnFinished.Raise (false, null);
					
					if (logged) {
						_wbClaimReward (pEventId, FreeData.playerId, pOnFinished);
					}
				}, false);
			} else {
				_wbClaimReward (pEventId, FreeData.playerId, pOnFinished);
			}
		}

		private static void _wbClaimReward(int pEventId, int pPlayerId, Action<bool, Server.WBReward[]> pOnFinished)
		{
			List<KeyValue> keyValue = new List<KeyValue> ();
			keyValue.Add (new KeyValue ("eventId", pEventId.ToString()));
			keyValue.Add (new KeyValue ("playerId", pPlayerId.ToString()));
			submitRequest (URL_WB_CLAIM_REWARD, keyValue, e => {
				if (!e.error) {
					Server.WBReward[] result = JsonHelper.getJsonArray<Server.WBReward> (e.text);
					pOnFinished.Raise (true, result);
				} else {
					pOnFinished.Raise (false, null);
				}
			}, true, false);
		}

		/// <summary>
		/// Event lookup by id with no login and default encryption; null means error or no event in
		/// the reply.
		/// </summary>
		public static void wbGetEvent(int pEventId, Action<WBEventDefinition> pOnFinished)
		{
			List<KeyValue> keyValue = new List<KeyValue> ();
			keyValue.Add (new KeyValue ("eventId", pEventId.ToString()));
			submitRequest (URL_WB_GET_EVENT, keyValue, e => {
				if (!e.error) {
					WBEventDefinition[] result = JsonHelper.getJsonArray<WBEventDefinition> (e.text);
					if (result != null && result.Length > 0) {
						pOnFinished.Raise (result [0]);
					} else {
						pOnFinished.Invoke (null);
					}
				} else {
					pOnFinished.Raise (null);
				}
			});
		}

		/// <summary>
		/// Needs no login and sends unencrypted both ways; the reward array is passed through
		/// unchecked on success.
		/// </summary>
		public static void wbGetAllRewards(int pEventId, Action<bool, Server.WBReward[]> pOnFinished)
		{
			List<KeyValue> keyValue = new List<KeyValue> ();
			keyValue.Add (new KeyValue ("eventId", pEventId.ToString()));
			submitRequest (URL_WB_GET_ALL_REWARDS, keyValue, e => {
				if (!e.error) {
					Server.WBReward[] result = JsonHelper.getJsonArray<Server.WBReward> (e.text);
					pOnFinished.Raise (true, result);
				} else {
					pOnFinished.Raise (false, null);
				}
			}, false, false);
		}

		/// <summary>
		/// Result codes: 1 when the login attempt fails, otherwise whatever _UseGiftCode raises.
		/// </summary>
		public static void useGiftCode(string pCode, int pPlayerId, Action<int, RewardWillShow> pOnGetReward)
		{
			if (!connected) {
				login (logged => {
					if (!logged) {
						pOnGetReward.Raise (1, null);
					}
					if (logged) {
						_UseGiftCode (pCode, pPlayerId, pOnGetReward);
					}			
				}, false);
			} else {
				_UseGiftCode (pCode, pPlayerId, pOnGetReward);
			}
		}

		/// <summary>
		/// Raises 0 with the reward built from the first JSON element, or 3 when parsing yields
		/// null. Otherwise it raises the response's breakPoint: 1 for a transport error and 4 for a
		/// "Fatal error" body. A JSON error reply or a non-200 status arrives with breakPoint 0 and
		/// a null reward. An exception while reading the fields also raises breakPoint with null.
		/// </summary>
		private static void _UseGiftCode(string pCode, int pPlayerId, Action<int, RewardWillShow> pOnGetReward)
		{
			List<KeyValue> keyValue = new List<KeyValue> ();
			keyValue.Add (new KeyValue ("giftCode", pCode));
			keyValue.Add (new KeyValue ("playerId", pPlayerId.ToString()));
			submitRequest (URL_USE_GIFT_CODE, keyValue, e => {
				try {
					if (e.sendSuccess && !e.error) {
						JSONNode node = JSON.Parse (e.text);
						if (node != null) {
							int rewardType = node[0].GetInt("reward_type");
							int rewardID = node[0].GetInt("reward_id");
							float rewardAmount = node[0].GetFloat("reward_amount");
							string result = node[0].GetString("result", string.Empty);

							// The last two constructor arguments are passed as 0; the "result"
							// string read above goes unused here.
							RewardWillShow rewardWillShow = new RewardWillShow(rewardType, rewardAmount, rewardID, 0, 0);

							pOnGetReward.Raise(0, rewardWillShow);
						} else {
							pOnGetReward.Raise (3, null);
						}
					} else {
						pOnGetReward.Raise (e.breakPoint, null);
					}
				} catch {
					pOnGetReward.Raise (e.breakPoint, null);
				}
			});
		}


        /// <summary>
        /// When not connected it logs in once and submits in the callback whatever the login
        /// result, so the request is sent even if login failed.
        /// </summary>
        public static void submitRequestWithLogin(string pUrl, List<KeyValue> keyValue, System.Action<RequestResponse> onResponsed, bool pEncryptIn = true, bool pEncryptOut = true)
        {
            if (connected)
            {
                submitRequest(pUrl, keyValue, onResponsed, pEncryptIn, pEncryptOut);
            }
            else
            {
                RServer.login(result =>
                {
                    submitRequest(pUrl, keyValue, onResponsed, pEncryptIn, pEncryptOut);
                }, false);
            }
        }

        /// <summary>
        /// Builds {URL_MAIN}/{pSubUrl}/{in}/{out} with each flag as 1 or 0. For example, login
        /// yields {URL_MAIN}/player/autologin/1/1, and with simulateOffline the sub-path gains a
        /// trailing "p", as in player/autologinp/1/1. Any exception while building or sending is
        /// turned into an error response with sendSuccess false.
        /// </summary>
        private static void submitRequest(string pSubUrl, List<KeyValue> keyValue, System.Action<RequestResponse> onResponsed, bool pEncryptIn = true, bool pEncryptOut = true)
		{
			string _url = string.Format ("{0}/{1}/{2}/{3}", URL_MAIN, pSubUrl, pEncryptIn ? 1 : 0, pEncryptOut ? 1: 0);
			if (GameConfig.simulateOffline) {
				_url = string.Format ("{0}/{1}/{2}/{3}", URL_MAIN, pSubUrl+ "p", pEncryptIn ? 1 : 0, pEncryptOut ? 1: 0);
			}
			try{ 
				WWWForm _form = new WWWForm();

				if (keyValue != null && keyValue.Count > 0){
					for (int i = 0; i < keyValue.Count; i++) {

						// Encryption overwrites the caller's KeyValue objects, so a list submitted
						// again would have its already encrypted text encrypted a second time.
						if (pEncryptIn) {
							keyValue [i].key = encryption.encryptValue (keyValue [i].key);
							keyValue [i].value = encryption.encryptValue (keyValue [i].value);
							_form.AddField (keyValue [i].key, keyValue [i].value);
						} else {
							_form.AddField(keyValue[i].key, keyValue[i].value);
						}
					}
				}else {
					// With no fields, a single placeholder field is posted so the form is never
					// empty.
					_form.AddField ("key", "value");
				}

                sendRequest(_form, _url, onResponsed, pEncryptOut);
			}
			catch (Exception ex)
			{
				onResponsed.Raise(new RequestResponse() {error = true, message = ex.ToString(), sendSuccess = false});
				Debug.LogError(ex.ToString());
			}
		}

	    /// <summary>
	    /// Coroutine path built on WWW: it yields until the download ends and then parses it with
	    /// the WWW overload of handleResponse.
	    /// </summary>
	    private static IEnumerator iESendRequest(WWWForm pForm, string pUrl, System.Action<RequestResponse> onResponsed, bool pEncryptOut){
		    WWW w = new WWW (pUrl, pForm);

			yield return w;

            handleResponse(w, onResponsed, pEncryptOut);
        }

        /// <summary>
        /// A duplicate pending URL only logs a warning; the request is still sent. Completion is
        /// polled through WaitUtil with request.isDone as the condition. The URL is then removed
        /// once (one occurrence) before the reply is handled.
        /// </summary>
        private static void sendRequest(WWWForm pForm, string pUrl, System.Action<RequestResponse> onResponsed, bool pEncryptOut){
            if (mWaitingRequests.Contains(pUrl))
                Debug.LogWarning("RServer: request already pending " + pUrl);

            mWaitingRequests.Add(pUrl);

            var request = UnityEngine.Networking.UnityWebRequest.Post(pUrl, pForm);
            request.Send();
            WaitUtil.Start(() => { 
                mWaitingRequests.Remove(pUrl);
                handleResponse(request, onResponsed, pEncryptOut);
            }, () => { return request.isDone; });
        }

		/// <summary>
		/// Same parsing as the UnityWebRequest overload, but without a status-code check and
		/// without the analytics log on exceptions.
		/// </summary>
		private static void handleResponse(WWW w, System.Action<RequestResponse> onResponsed, bool pEncryptOut)
        {
            var response = new RequestResponse();
	        response.breakPoint = 0;
            try{

            if (!String.IsNullOrEmpty(w.error))
            {
                Debug.LogError("RServer: " + w.url + "\n" + w.error);
                response.breakPoint = 1;

                response.sendSuccess = false;
                response.error = true;
                response.message = w.error;
                response.text = w.text;
            }
            else{
                response.sendSuccess = true;
                response.error = false;
                // The meta charset tag is stripped before the "Fatal error" check and before
                // decryption, so only the payload itself reaches the decrypter.
                response.text = w.text.Replace("<meta charset=\"utf-8\">", string.Empty).Trim();

                if (w.text.Contains("Fatal error"))
                {
                    response.breakPoint = 4;
                    response.error = true;
                    response.message = response.text;
                }
                else{
                    if (pEncryptOut) { 
                        response.breakPoint = 2;
                        response.text = encryption.decryptValue(response.text);
                    }
                    
                    var node = JSON.Parse(response.text);
                    if (node != null)
                    {
                        response.breakPoint = 3;
                        // The server marks failures in the body with "result":"error"; a parsed
                        // reply without that key counts as success.
                        response.error = node.GetString("result", string.Empty) == "error";
                        response.message = node.GetString("message", string.Empty) + node[0].GetString("message", string.Empty);
                    }
                    response.breakPoint = 0;
                }

            }
        }
			catch (Exception ex)
			{ 
                response.error = true;
                response.message = ex.ToString();
            }

            onResponsed.Raise(response);
        }

        /// <summary>
        /// The order is: transport error, then HTTP status, then a "Fatal error" body, then
        /// decryption, then JSON. Any status other than 200 is an error whose message is the code,
        /// for example "500", while sendSuccess stays true. The callback is raised exactly once,
        /// after the try/catch.
        /// </summary>
        private static void handleResponse(UnityEngine.Networking.UnityWebRequest request, System.Action<RequestResponse> onResponsed, bool pEncryptOut)
        {
            var response = new RequestResponse();
            response.breakPoint = 0;
            try
            {

                if (request.isError)
                {
                    response.breakPoint = 1;
                    response.error = true;
                    response.message = request.error;
                    response.sendSuccess = false;
                    response.text = request.downloadHandler.text.Replace("<meta charset=\"utf-8\">", string.Empty).Trim();
                    Debug.LogError("Response Code: " + request.responseCode);
                    

                }
                else
                {
                    response.sendSuccess = true;
                    response.text = request.downloadHandler.text.Replace("<meta charset=\"utf-8\">", string.Empty).Trim();
                    // Only a 200 reply goes on to decryption and JSON parsing.
                    if (request.responseCode == 200) { 
                       
                        if (response.text.Contains("Fatal error"))
                        {
                            response.breakPoint = 4;
                            response.error = true;
                            response.message = response.text;
                        }
                        else
                        {
                            response.error = false;
                            if (pEncryptOut)
                            {
                                // breakPoint is set before each risky step, so an exception leaves
                                // 2 if decryption threw or 3 if reading the parsed node threw.
                                response.breakPoint = 2;
                                response.text = encryption.decryptValue(response.text);
                            }

                            var node = JSON.Parse(response.text);
                            if (node != null)
                            {
                                response.breakPoint = 3;
                                response.error = node.GetString("result", string.Empty) == "error";
                                // The message joins the top-level "message" with the first
                                // element's "message"; either may be empty.
                                response.message = node.GetString("message", string.Empty) + node[0].GetString("message", string.Empty);
                            }
                            response.breakPoint = 0;
                        }

                    }
                    else
                    {
                        response.error = true;
                        response.message = request.responseCode.ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                response.error = true;
                response.message = ex.ToString();

                // Records the URL and the stage reached as a custom analytics event, so failures
                // can be traced by stage.
                var log = new Dictionary<string, object>();
                log.Add("url", request.url);
                log.Add("breakPoint", response.breakPoint.ToString());
                Fabric.Answers.Answers.LogCustom("RServer:handleResponse", log);

                Debug.LogError(request.url + "\n");
            }

            onResponsed.Raise(response);
            
        }



        /// <summary>
        /// Like submitRequest, but takes a complete URL with no encryption segments. Under
        /// simulateOffline, "p" is appended to the whole URL.
        /// </summary>
        private static void submitRequest2(string url, List<KeyValue> keyValue, System.Action<RequestResponse> onResponsed, bool pEncryptIn = true, bool pEncryptOut = true)
		{
			try{ 
				if (GameConfig.simulateOffline) {
					url = url + "p";
				}

				WWWForm _form = new WWWForm();
				if (keyValue != null && keyValue.Count > 0){
					for (int i = 0; i < keyValue.Count; i++) {

						if (pEncryptIn) {
							keyValue [i].key = encryption.encryptValue (keyValue [i].key);
							keyValue [i].value = encryption.encryptValue (keyValue [i].value);
							_form.AddField (keyValue [i].key, keyValue [i].value);
						} else {
							_form.AddField(keyValue[i].key, keyValue[i].value);
						}
					}
				}else {
					_form.AddField ("key", "value");
				}

				sendRequest (_form, url, onResponsed, pEncryptOut);
			}
			catch (Exception ex)
			{
				onResponsed.Raise(new RequestResponse() {error = true, message = ex.ToString(), sendSuccess = false});
				Debug.LogError(ex.ToString());
			}
		}

		/// <summary>
		/// Server time is projected forward by unscaled seconds elapsed: with server time T
		/// received at unscaledTime 30, a call at 95 returns T + 65 s. Before any date is known it
		/// starts getDate and returns null, so callers must try again later.
		/// </summary>
		public static DateTime? getCurrentTime()
		{
			if (mStartSeverTime != null)
				return mStartSeverTime.Value.AddSeconds(Time.unscaledTime - mStartUnscaledTime);
			
			getDate(null);
			return null;
		}

		/// <summary>
		/// Returns DateTime.MinValue when the string does not parse, because TryParse leaves t at
		/// its default on failure.
		/// </summary>
		private static DateTime ConvertDateString(string pDateStr)
		{
			DateTime t = DateTime.MinValue;
			if (DateTime.TryParse (pDateStr, out t)) {
				return t;
			}

			return t;
		}
	}
}
