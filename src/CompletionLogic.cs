/*
 * Keeps per-map results as a JSON array, saved in PlayerPrefs under "Progress" and cached in
 * GameManager.Instance.LastProgress, so reads after the first come from memory. CompleteLevel
 * writes one map's record and saves the whole array. It then re-sums score and stars from the
 * cache and pushes the totals to the Facebook logic and the world manager.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;


public class CompletionLogic {

	private static CryptedInt ciTotalScore = new CryptedInt();
    private static CryptedInt ciTotalStars = new CryptedInt();
    public CompletionLogic () {
	
	}

	public static void CompleteLevel(ProgressData data) {
		JSONArray jsonProgress = GetPlayerProgress ();
		if (jsonProgress == null) {
			jsonProgress = new JSONArray ();
		}
		JSONNode jsonTarget = null;
		// The first entry whose MapID matches is overwritten in full, whatever its earlier stars
		// or score were; with no match a new object is appended.
		foreach (JSONNode node in jsonProgress) {
			if (node ["MapID"].Value.Equals (data.mapID)) {
				jsonTarget = node;
				break;
			}
		}
		if (jsonTarget == null) {
			jsonTarget = new JSONClass ();
			jsonProgress.Add (jsonTarget);
		}
		jsonTarget ["MapID"] = data.mapID;
		// Numbers are stored as strings and turned back into ints with AsInt when read.
		jsonTarget["Stars"] = data.stars.ToString();
		jsonTarget["Time"] = data.time.ToString();
		jsonTarget["Moves"] = data.moves.ToString();
		jsonTarget["Score"] = data.score.ToString();

		// The cache is set before the totals below, which read through GetPlayerProgress, so they
		// include the new record.
		GameManager.Instance.LastProgress = jsonProgress;
		PlayerPrefs.SetString ("Progress", jsonProgress.ToString ());
		PlayerPrefs.Save ();

		UpdateTotalScore ();
		if (GameManager.Instance.FbLogic != null) {
			GameManager.Instance.FbLogic.SetScores (GetTotalScore().Get());
		}
        GameManager.Instance.Wmanager.UpdateTotalStarAmount(UpdateTotalStars().Get());
    }

    public static void InitProgress() {
        GetPlayerProgress ();
    }

    /// <summary>
    /// Returns null when nothing is stored or no record has this mapID.
    /// </summary>
    public static ProgressData GetPlayerProgress(string mapID) {
		ProgressData data = null;
		JSONArray jsonProgress = GetPlayerProgress();
		if (jsonProgress != null) {
			foreach (JSONNode node in jsonProgress) {
				if (node["MapID"].Value.Equals(mapID)) {
					data = new ProgressData();
					data.mapID = node["MapID"];
					data.moves = node["Moves"].AsInt;
					data.stars = node["Stars"].AsInt;
					data.time = node["Time"].AsInt;
                    data.score = node["Score"].AsInt;
					break;
				}
			}
		}

		return data;
	}
		
	private static JSONArray GetPlayerProgress() {
		// When the cache is null the stored string is parsed and the result is cached; a null
		// result leaves the cache null, so the next call parses again.
		if (GameManager.Instance.LastProgress == null) {
			JSONNode node = JSONNode.Parse (PlayerPrefs.GetString ("Progress"));
			JSONArray jsonProgress = null;
			if (node != null) {
				jsonProgress = node.AsArray;
			}
			GameManager.Instance.LastProgress = jsonProgress;
			return jsonProgress;
		} else {
			return GameManager.Instance.LastProgress;
		}
	}
		

	public static void PrintPrefs() {
		string data = PlayerPrefs.GetString ("Progress");
		Debug.Log (data);
	}

	public static CryptedInt UpdateTotalScore() {
		JSONArray jsonProgress = GetPlayerProgress();

		ciTotalScore.Set(0);
		if (jsonProgress != null) {
			foreach (JSONNode node in jsonProgress) {
				ciTotalScore = ciTotalScore + node["Score"].AsInt;
			}
		}

		return ciTotalScore;
	}

    public static CryptedInt UpdateTotalStars()
    {
        JSONArray jsonProgress = GetPlayerProgress();

        ciTotalStars.Set(0);
        if (jsonProgress != null)
        {
            foreach (JSONNode node in jsonProgress)
            {
                ciTotalStars = ciTotalStars + node["Stars"].AsInt;
            }
        }

        return ciTotalStars;
    }

    public static CryptedInt GetTotalScore() {
		return ciTotalScore;
	}
}
