using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;

public class StormApi : MonoBehaviour
{
	/// <summary>
	/// This synthetic reply goes to callbacks on a timeout, a transport error or unparsable data.
	/// It has the shape of a server failure, so callers can read callResult.
	/// </summary>
	private const string API_FAIL_STRING = "{\"callResult\":{\"success\":false,\"serverErrorCode\":\"sessionTimeOut\"}}";

	/// <summary>
	/// All four values are in seconds. Timing uses whole-second clock readings, so a wait can be
	/// off by up to a second. Server app constants may replace these values at login.
	/// </summary>
	public int timeoutDuration = 5;
	public int loginAttemptDuration = 900; // Default 15 minutes
	public int reloginDuration = 18000; // Default 5 Hours
	public int changeEventsInterval = 20;

	/// <summary>
	/// Only one request may be in flight at a time. Calls made while this is set are dropped
	/// without any callback.
	/// </summary>
	private bool apiRequestLocked = false;

	/// <summary>
	/// Zero means not logged in; HasLoggedIn relies on this.
	/// </summary>
	private long lastLoginTime = 0;
	/// <summary>
	/// Zero means no attempt yet, which keeps CheckForLogin from retrying before a first login.
	/// </summary>
	private long lastLoginAttemptTime = 0;
	private string sessionToken = string.Empty;

	private JSONNode gameDataJSON;
	
	private long lastChangeEventCheckTime = 0;
	private Queue<ChangeEvent> changeEventQueue;
	private int changeEventSendCount = 0;
	/// <summary>
	/// This is the id of the last change event the server has applied; queued events are numbered
	/// to follow it.
	/// </summary>
	private int lastServerChangeEventID = 0;
	/// <summary>
	/// This is the last id handed out locally to a new change event.
	/// </summary>
	private int currChangeEventID = 0; 

	//handle api responses
	public delegate void ApiCallBack(bool success, string response);

	//handle login events
	public static event Utils.CallBack OnLoginSuccess;
	public static event Utils.CallBack OnLoginFail;
	
	//////////////////////////////////////////////////
	/////// PROPERTIES ///////////////////////////////
	//////////////////////////////////////////////////

	public bool ApiRequestLocked 
	{
		get { return apiRequestLocked; } 
	}

	public bool HasLoggedIn
	{
		get { return (lastLoginTime > 0); }
	}
	
	private static StormApi instance;
	/// <summary>
	/// The instance is created on first access, on a new object that is kept across scene loads.
	/// </summary>
	public static StormApi Instance
	{
		get 
		{ 
			if (instance == null)
			{
				GameObject obj = new GameObject();
				DontDestroyOnLoad(obj);
				obj.name = "StormApi";
				instance = obj.AddComponent<StormApi>();	
			}
			return StormApi.instance;
		}
	}

	//////////////////////////////////////////////////
	/////// PRIVATE STUFF ////////////////////////////
	//////////////////////////////////////////////////

	private void Awake() 
	{
		// The queue must exist before saved events are loaded into it. The check time starts now,
		// so the first send waits a full interval.
		changeEventQueue = new Queue<ChangeEvent>();
		lastChangeEventCheckTime = Utils.GetUnixTimeSeconds();
		LoadChangeEventsFromDisk();
	}

	//On start get us added as an app event listener
	private void Start()
	{
		// Unpausing tries to log in, which does nothing when already logged in. Pausing or
		// quitting saves unsent events.
		AppEventManager.Instance.OnUnpause += PerformLogin;
		AppEventManager.Instance.OnPause += SaveChangeEventsToDisk;
		AppEventManager.Instance.OnQuit += SaveChangeEventsToDisk;
	}

	private void Update()
	{
		CheckForLogin();
		CheckForChangeEvents();
	}

	//////////////////////////////////////////////////
	/////// API EVENT HOOKS //////////////////////////
	//////////////////////////////////////////////////

	//main api call
	public void PerformApiRequest( string method, string paramsJsonString, ApiCallBack callback = null )
	{
		//failsafe
		if ( apiRequestLocked )	return;
		
		//lock to prevent multiple api calls
		apiRequestLocked = true;

		//setup the api request
		string baseURL = string.Format(
			"http://{0}/api.php?method={1}&cv={2}&st={3}&rf={4}&ct={5}&vsdrf={6}", 
			AppConfig.ApiBaseHost, 
			method, 
			AppConfig.ClientVersionForApi,
			WWW.EscapeURL( sessionToken ),
			"json",
			"b",
			"patch"
		);

		WWWForm form = new WWWForm();
		// The params JSON travels as POST field "p". Only the session token in the URL is escaped,
		// and it stays empty until a login stores one.
		form.AddField( "p", paramsJsonString );

		WWW www = new WWW( baseURL, form );
		// The WWW constructor starts the download; the coroutine only waits on it and runs the
		// callback.
		StartCoroutine( ApiHttpRequest( www, callback ) );
	}

	//http request, only execute callbacks if a valid response occurs otherwise
	private IEnumerator ApiHttpRequest( WWW www, ApiCallBack callback = null )
	{
		//start our timer
		long requestTimestamp = Utils.GetUnixTimeSeconds();
		// Elapsed whole seconds, starting at 0.
		int requestTimer = (int) ( Utils.GetUnixTimeSeconds() - requestTimestamp );

		//wait till request is complete or timed out
		while (!www.isDone && requestTimer < timeoutDuration)
		{
			requestTimer = (int) ( Utils.GetUnixTimeSeconds() - requestTimestamp );
			// The request is polled once per frame.
			yield return null;
		}
		// The lock is released before any callback, so a callback can start the next request, as
		// LoginCallback does through PerformApplyChangeEvents.
		apiRequestLocked = false;
		//if the api call timed out perform no callbacks
		if ( requestTimer >= timeoutDuration )
		{
			// Disposing abandons the pending download. The callback still runs, with false and the
			// synthetic reply.
			www.Dispose();
			if ( callback != null ) callback( false, API_FAIL_STRING );
			yield break;
		}
		//if a www error occurred perform no callbacks
		if (www.error != null && www.error.Length > 0 || www.text == null || www.text.Length <= 0)
		{
			if ( callback != null ) callback( false, API_FAIL_STRING );
			yield break;
		}

		//if the returned data is invalid then perform no callbacks
		JSONNode responseJSON = JSON.Parse( www.text );
		// A reply counts as valid only if callResult.success exists.
		if (responseJSON == null || responseJSON["callResult"] == null || responseJSON["callResult"]["success"] == null)
		{
			if ( callback != null ) callback( false, API_FAIL_STRING );
			yield break;
		}
		//if the api call was not completed successfully, callback with the failed result
		if (!responseJSON["callResult"]["success"].AsBool)
		{
			// Server-reported failures pass on the raw text, so callers can read serverErrorCode.
			if ( callback != null ) callback( false, www.text );
			yield break;
		}

		// finally, if the call was a success callback with a success response
		if ( callback != null ) callback( true, www.text );
	}

	//////////////////////////////////////////////////
	/////// LOGIN & SESSION MANAGEMENT ///////////////
	//////////////////////////////////////////////////
	
	//performs the login api request
	public void PerformLogin()
	{
		//If we are already logged in or logging in, don't login again
		if ( HasLoggedIn || ApiRequestLocked ) return;

		//gather required information about the player's device
		string idfv = CrossPlatformManager.Instance.GetIDFV();
		string idfa = CrossPlatformManager.Instance.GetIDFA();
		string adid = CrossPlatformManager.Instance.GetADID();
		string asid = CrossPlatformManager.Instance.GetASID();
		string mac = CrossPlatformManager.Instance.GetMacAddress();
		string osName = CrossPlatformManager.Instance.GetOSName();
		string osVersion = CrossPlatformManager.Instance.GetOSVersion();
		
		//encode the arguments into a JSON string for the params
		JSONNode deviceInfoNode = new JSONClass();
		deviceInfoNode["osName"] = osName;
		deviceInfoNode["osVersion"] = osVersion;
		deviceInfoNode["model"] = SystemInfo.deviceModel;
		// A null identifier is sent as an empty string, so every key is always present.
		deviceInfoNode["idfv"] = idfv == null ? string.Empty : idfv;
		deviceInfoNode["idfa"] = idfa == null ? string.Empty : idfa;
		deviceInfoNode["asid"] = asid == null ? string.Empty : asid;
		deviceInfoNode["adid"] = adid == null ? string.Empty : adid;
		deviceInfoNode["m"] = mac == null ? string.Empty : mac;
		deviceInfoNode["clientVersion"] = AppConfig.ClientVersionForApi;
		deviceInfoNode["lang"] = Application.systemLanguage.ToString();
		deviceInfoNode["hw"] = string.Empty;
		// Screen size as width_height, e.g. "1920_1080".
		deviceInfoNode["sr"] = Screen.width + "_" + Screen.height;
		deviceInfoNode["systemDataVersion"] = "0";
		deviceInfoNode["premium"] = "1";
		deviceInfoNode["tefa"] = "0";
		deviceInfoNode["points"] = "0";
		
		//make a login attempt, and perform callback after
		lastLoginAttemptTime = Utils.GetUnixTimeSeconds();
		// The attempt time set just above lets CheckForLogin retry after loginAttemptDuration,
		// even when no reply ever arrives.
		PerformApiRequest( "login", deviceInfoNode.ToString(), LoginCallback );
	}

	//perform the actual login after we obtain the server response
	private void LoginCallback(bool success, string response)
	{
		// This runs before the success check because ban and maintenance notices come on failed
		// replies. It may load the Warning scene in either case.
		HandleMandatoryNotice( success, response );

		//abort if it failed (bad data, timeout, unsuccessful, etc)
		if (!success)
		{
			if ( OnLoginFail != null ) OnLoginFail();
			return;
		}

		// On success the response is always server text, never the synthetic reply.
		gameDataJSON = JSON.Parse( response )["gameData"];
		
		//abort if we didn't get any game data
		if ( gameDataJSON == null )
		{
			if ( OnLoginFail != null ) OnLoginFail();
			return;
		}
		
		//after much rigor, we can now finally say that we've logged in
		lastLoginTime = Utils.GetUnixTimeSeconds();
		
		//obtain the rest of the game data
		gameDataJSON = JSON.Parse( response )["gameData"];
		
		//obtain change event ids
		lastServerChangeEventID = currChangeEventID = gameDataJSON["changeEventVersion"].AsInt;
		
		//store the new session token
		sessionToken = gameDataJSON["session"]["token"];
		
		//interpret the app constants and adjust app behavior
		AppConstants.LoadAppConstants( gameDataJSON["appConstants"].ToString() );
		// Server values replace the timing fields read by CheckForLogin, ApiHttpRequest and
		// CheckForChangeEvents.
		AppConstants.SetIfExists( "apiTimeoutDuration", ref timeoutDuration );
		AppConstants.SetIfExists( "loginAttemptDuration", ref loginAttemptDuration );
		AppConstants.SetIfExists( "reloginDuration", ref reloginDuration );
		AppConstants.SetIfExists( "changeEventsInterval", ref changeEventsInterval );
		
		//if we have any change events from previous sessions, perform change event request
		PerformApplyChangeEvents();
		
		//perform callback on success
		if ( OnLoginSuccess != null ) OnLoginSuccess();
	}

	//check if we have been prematurely logged out or timed out from login attempt
	private void CheckForLogin()
	{
		//if we have already logged in, check if we need to relogin
		if ( HasLoggedIn )
		{
			// After reloginDuration seconds the session counts as expired.
			long secondsSinceLastLogin = Utils.GetUnixTimeSeconds() - lastLoginTime;
			if (secondsSinceLastLogin >= reloginDuration)
			{
				// Zeroing makes HasLoggedIn false, so PerformLogin goes ahead. If another request
				// holds the lock, the else branch retries every frame, because the old attempt
				// time is long past loginAttemptDuration.
				lastLoginTime = 0; //invalidate login
				PerformLogin();
			}
		}
		//if we have not logged in yet, we timed out while waiting for login, login again
		else
		{
			// No retries happen until a first login has been attempted.
			if ( lastLoginAttemptTime <= 0 ) return;
			
			long secondsSinceLastLoginAttempt = Utils.GetUnixTimeSeconds() - lastLoginAttemptTime;
			// A failed or unanswered login is retried only after loginAttemptDuration seconds.
			if ( secondsSinceLastLoginAttempt >= loginAttemptDuration )
			{
				PerformLogin();
			}
		}
	}
	
	//////////////////////////////////////////////////
	/////// UTILITY METHODS //////////////////////////
	//////////////////////////////////////////////////
	
	//determine a mandatory notice based on the login response
	private void HandleMandatoryNotice( bool success, string response )
	{
		// On failure the response may be the synthetic reply, which has no gameData. Only banned
		// and maintenance replies read the notice.
		JSONNode responseJSON = JSON.Parse( response );
		if ( !success )
		{
			if ( 
				responseJSON["callResult"]["serverErrorCode"].Value.Equals( "banned" ) ||
				responseJSON["callResult"]["serverErrorCode"].Value.Equals( "maintenance" ) )
			{
				if ( responseJSON["callResult"]["serverErrorCode"].Value.Equals( "maintenance" ) )
				{
					// Maintenance notices are stored without a button.
					responseJSON["gameData"]["mandatoryNotices"][0]["hasButton"].AsBool = false;
				}
				
				PlayerPrefs.SetString( "mandatoryNoticeJSON", responseJSON["gameData"]["mandatoryNotices"][0].ToString() );
			}
			
			//if the notice pref is set, load the warning scene
			if ( PlayerPrefs.HasKey( "mandatoryNoticeJSON" ) )
			{
				Application.LoadLevel( "Warning" );
			}
		}
		else
		{
			//if we have a notice, store the json so that we can show the notice at warning scene
			if ( responseJSON["gameData"]["mandatoryNotices"] != null && responseJSON["gameData"]["mandatoryNotices"][0] != null )
			{
				// Login still completes in LoginCallback after this scene load.
				PlayerPrefs.SetString( "mandatoryNoticeJSON", responseJSON["gameData"]["mandatoryNotices"][0].ToString() );
				Application.LoadLevel( "Warning" );
			}
			//otherwise, just delete the prefs (so we won't show something we've already dismissed)
			else
			{
				// A stored notice is cleared only by a successful login that carries no notice.
				PlayerPrefs.DeleteKey( "mandatoryNoticeJSON" );
			}
		}
	}

	//////////////////////////////////////////////////
	/////// CHANGE EVENTS ////////////////////////////
	//////////////////////////////////////////////////

	//adds a change event to be sent to the server on next change event api call
	public void AddChangeEvent( string type, params string[] args )
	{
		//add a event with the specified args to the queue
		currChangeEventID++;
		// Ids go up by one per event in call order; the params overload numbers events the same
		// way.
		changeEventQueue.Enqueue( new ChangeEvent( currChangeEventID, Utils.GetUnixTimeSeconds(), type, args ) );
	}

	//adds a change event to be sent to the server on next change event api call
	public void AddChangeEventArgsArray( string type, string[] args )
	{
		//add a event with the specified args to the queue
		currChangeEventID++;
		changeEventQueue.Enqueue( new ChangeEvent( currChangeEventID, Utils.GetUnixTimeSeconds(), type, args ) );
	}

	//generates a string of csv events
	private string GetChangeEventQueueCSVsString()
	{
		//generate csv strings for all events
		string csvs = string.Empty;
		// Events are joined by ";" with no trailing separator, e.g. "a;b", and an empty queue
		// gives an empty string. ToCSV output must not contain ";", because loading splits on it.
		foreach (ChangeEvent changeEvent in changeEventQueue)
		{
			if (csvs.Length > 0)
				csvs += ";";
			csvs += changeEvent.ToCSV();
		}
		
		return csvs;
	}

	//performs an api request for change events that the server needs to apply
	public void PerformApplyChangeEvents()
	{
		//abort on busy or not logged in
		if ( ApiRequestLocked || !HasLoggedIn || changeEventQueue.Count <= 0 )
			return;

		//our queue might have invalid ids because event ids are generated in the foreground
		//but are applied at various points. Thus we need to adjust child ids on any desync based on 
		//the most recent parent id which should be the last server change event id.
		//Also assume that changes between child and parent ids are sequential
		if ( changeEventQueue.Peek().id != lastServerChangeEventID + 1 )
		{
			// Example: last server id 10 and queued ids 4,5,9 become 11,12,13.
			int prevID = lastServerChangeEventID;
			foreach (ChangeEvent changeEvent in changeEventQueue)
			{
				prevID++;
				changeEvent.id = prevID;
			}
		}
		//since the queue isn't desynced, we might have a faster way to fix child ids by smartly using
		//the piece of data that we already know: the queue isn't broken
		else
		{
			// The head is already correct, so only the tail from the first gap is renumbered.
			int currParent = changeEventQueue.Peek().id;
			int firstBreakIndex = 0;
			int changeEventIndex = -1;
			
			//find the first broken connection between child and parent
			foreach (ChangeEvent changeEvent in changeEventQueue)
			{
				changeEventIndex++;
				if ( changeEventIndex == 0 ) continue; //skip the parent event
				
				//determine if the child and parent match
				if (changeEvent.id != currParent + 1)
				{
					// Example: ids 11,12,15,16 break at index 2 with currParent 12, so they become
					// 11,12,13,14.
					firstBreakIndex = changeEventIndex;
					break;
				}
				
				currParent = changeEvent.id;
			}
			
			//if we found a broken connection, we can assume that all subsequent events from the breakage 
			//onward are broken and thus we can assume the connection of know chain is correct
			//we can use the assumptions and known facts to fix the problem quickly
			if ( firstBreakIndex > 0 )
			{
				int prevID = currParent; //at this time, the condition is satisfied, so currParent is what the broken parent is
				changeEventIndex = -1;
				foreach (ChangeEvent changeEvent in changeEventQueue)
				{
					changeEventIndex++;
					//This is important, just skip the known chain becuase it's valid
					if ( changeEventIndex < firstBreakIndex ) continue;

					prevID++;
					changeEvent.id = prevID;
				}
			}
		}


		//track the amount we are sending currently, when done we shoud deque this amount from the queue
		changeEventSendCount = changeEventQueue.Count;

		//we are going to return the latest change event id from the server, store it
		//and when the change event is applied, we can use this id as our most latest revision
		//this is important to keep track of
		string changeEventsCSVString = GetChangeEventQueueCSVsString();
		// The CSV is wrapped in a JSON object and URL-escaped, then sent as the piggyBackedInfo
		// string.
		string escapedString = WWW.EscapeURL( "{\"changeEvents\":\"" + changeEventsCSVString + "\"}" );

		JSONNode paramNode = new JSONClass();
		paramNode[ "piggyBackedInfo" ] = escapedString;
		PerformApiRequest( "applyChanges", paramNode.ToString(), ChangeEventCallback );
	}
	
	//callback for change events api call, used to stop sending events multiple times and queueing more events
	private void ChangeEventCallback( bool success, string response )
	{
		// On failure the queue is kept and sent again whole later; the count is overwritten by the
		// next send.
		if ( !success ) return;

		//remove the sent change events from the queue and increment the server id
		for (int i = 0; i < changeEventSendCount; i++)
		{
			// The sent events are the oldest ones at the head, since new events only enqueue at
			// the tail.
			changeEventQueue.Dequeue();
		}
		// This assumes the server applied every sent event, e.g. 10 plus 3 sent gives 13.
		lastServerChangeEventID += changeEventSendCount;
		changeEventSendCount = 0;
		// Saving now keeps the stored copy from holding events the server has accepted.
		SaveChangeEventsToDisk();
	}

	//serializes to disk the current change event queue
	private void SaveChangeEventsToDisk()
	{
		//delete prefs if no events
		if ( changeEventQueue.Count <= 0 )
		{
			// An empty queue leaves no key, so the next load finds nothing.
			PlayerPrefs.DeleteKey( "ChangeEvents" );
			return;
		}

		//create the csv string to store to prefs
		string changeEventsCSVString = GetChangeEventQueueCSVsString();
		
		//store to prefs to serialize
		PlayerPrefs.SetString( "ChangeEvents", changeEventsCSVString );
	}

	//deserializes from disk the saved change event queue which existed from the last session
	private void LoadChangeEventsFromDisk()
	{
		//abort if there are no events
		if ( !PlayerPrefs.HasKey( "ChangeEvents" ) ) return;

		//load csv event strings from pref then split into array
		string[] changeEventsCSVs = PlayerPrefs.GetString( "ChangeEvents" ).Split( ';' );
		foreach (string changeEventCSV in changeEventsCSVs) 
		{
			//add each event to our queue
			if (changeEventCSV.Length <= 0) continue;
			// Ids come back as saved and are renumbered after login if they are out of step. The
			// key is deleted after loading, so until the next pause, quit or successful send the
			// events live only in memory.
			changeEventQueue.Enqueue( new ChangeEvent( changeEventCSV ) );
		}

		//delete the pref since we don't need it anymore
		PlayerPrefs.DeleteKey( "ChangeEvents" );
	}

	//perform the change events api request if it should be done (every received interval client settings)
	private void CheckForChangeEvents()
	{
		//get the time in seconds
		long currentTime = Utils.GetUnixTimeSeconds();
		// The check time resets even when PerformApplyChangeEvents returns early, so a locked or
		// logged-out moment costs a full interval.
		if ( currentTime - lastChangeEventCheckTime >= changeEventsInterval )
		{
			PerformApplyChangeEvents();
			lastChangeEventCheckTime = Utils.GetUnixTimeSeconds();
		}
	}
}
