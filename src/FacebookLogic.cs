using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using System;
using Facebook.MiniJSON;

/// <summary>
/// Handles Facebook init, login with publish permission, score posting and the app leaderboard.
/// </summary>
public class FacebookLogic : MonoBehaviour {
	List<object> scoresList;

	private int myPos;

	/// <summary>
	/// Gets my POS.
	/// </summary>
	/// <value>My POS.</value>
	public int MyPos
	{
		get { return myPos; }
	}

	public void Start() {
		CallFBInit ();
	}

	/// <summary>
	/// Calls the FB login.
	/// </summary>
	public void CallFBLogin() {
		// Asks only for publish permission, which the score POST in SetScores depends on.
		List<string> perms = new List<string>(){"publish_actions"};
		FB.LogInWithPublishPermissions(perms, LoginCallback);
		AnalyticsLogic.NewDesignEvent ("FacebookLogin");
	}


	public static void CallFBLogout()
	{
		FB.LogOut();
		GameManager gm = GameManager.Instance;
		gm.ClearFacebookScores ();
		AnalyticsLogic.NewDesignEvent ("FacebookLogout");
	}


	/// <summary>
	/// Queries the scores.
	/// </summary>
	public void QueryScores() {
		// Reads every player's score for the app; the reply is handled in ScoresCallback.
		FB.API ("/app/scores?fields=score,user", HttpMethod.GET, ScoresCallback);
	}

	/// <summary>
	/// Scores callback. Loads all users scores 
	/// </summary>
	/// <param name="result">Result.</param>
	private void ScoresCallback(IGraphResult result) {
		// Positions are counted from 1 in the order the API returns them, and myPos changes only
		// when the signed-in user is in the list.
		scoresList = Util.DeserializeScores (result.RawResult);
		int pos = 0;
		List<FacebookPlayerObject> players = new List<FacebookPlayerObject> ();
		foreach(object scoreEntry in scoresList) {
			pos++;
			var entry = (Dictionary<string,object>) scoreEntry;
			var user = (Dictionary<string,object>) entry["user"];
			AccessToken token = AccessToken.CurrentAccessToken;
			// CurrentAccessToken is read on every pass and used without a null check, so this step
			// expects a signed-in user.
			if (token.UserId.Equals (user ["id"].ToString ())) {
				myPos = pos;
				Debug.Log ("MyPOS: " + myPos.ToString());
			}

			Debug.Log("UN: "+user["name"] +" - "+entry["score"]+", ");
			// The score must parse as an int, or Int32.Parse throws and no players are passed on.
			players.Add (new FacebookPlayerObject (user ["id"].ToString (), user ["name"].ToString (), Int32.Parse (entry ["score"].ToString ())));

		}
		// The event is only logged when at least two players are listed.
		if (pos > 1) {
			AnalyticsLogic.NewDesignEvent ("FacebookScores");
		}


		GameManager.Instance.OnFacebookScores (players);
	}
	
	/// <summary>
	/// Posts the total score and then reloads the leaderboard, so the rank reflects the new score.
	/// </summary>
	public void SetScores(int scores) {
		Dictionary<string,string> aParam = new Dictionary<string, string> ();
		aParam ["score"] = scores.ToString(); 
		FB.API ("/me/scores", HttpMethod.POST, delegate (IGraphResult result) {
			Debug.Log("Score submit result: " + result.RawResult);
			QueryScores();
		}, aParam);
	}

	private void LoginCallback(ILoginResult result) {
		// Watch for errors
		if (result.Error != null || !FB.IsLoggedIn) {
			AnalyticsLogic.NewErrorEvent (TypeDefine.eERRORS.eERROR_FACEBOOKLOGIN);
			// Find the main menu object to refresh its status
			if(GameManager.Instance.GetCurrentState() == TypeDefine.eCURRENTSTATE.eCURRENTSTATE_MAIN) {
				// Searches every object for one named "MainMenu"; it is skipped when no such
				// object exists.
				foreach(GameObject go in GameObject.FindObjectsOfType<GameObject>()) {
					if(go.name.Equals("MainMenu")) {
						go.GetComponent<MainMenu>().UpdateMenuFBStatus();
						break;
					}
				}
			}
		} else {
			AccessToken token = AccessToken.CurrentAccessToken;
			if (token != null) {
				// The two event names tell apart a login with a token and one without.
				AnalyticsLogic.NewDesignEvent ("FaceBookLoginOk1");
				foreach (string perm in token.Permissions) {
					Debug.Log ("FACEBOOK PERMMISSION : " + perm);
				}
			} else {
				AnalyticsLogic.NewDesignEvent ("FaceBookLoginOk2");
			}
		}
	}

	public void CallFBInit() {
		// Init runs once; later calls only log an app activation.
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		}
		else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}

	}

	public bool IsFBInit() {
		return FB.IsInitialized;
	}

	/// <summary>
	/// Determines whether this instance is FB logged in.
	/// </summary>
	/// <returns><c>true</c> if this instance is FB logged in; otherwise, <c>false</c>.</returns>
	public static bool IsFBLoggedIn() {
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// Gets the own FB ID.
	/// </summary>
	/// <returns>The own FB ID.</returns>
	public static string GetOwnFBID() {

		// Returns an empty string when not signed in.
		string sResult = string.Empty;

		if (FB.IsLoggedIn) {
			AccessToken at = AccessToken.CurrentAccessToken;
			return at.UserId;
		}


		return sResult;
	}

	/// <summary>
	/// Init callback
	/// </summary>
	private void InitCallback ()
	{
		// Logs app activation right after the first init, matching what CallFBInit does on later
		// calls.
		FB.ActivateApp ();
		Debug.Log ("FB.Init completed: Is fb init? " + FB.IsInitialized);
	}

	private void OnHideUnity (bool isGameShown)
	{
		Debug.Log ("Is game showing? " + isGameShown);
	}

}
