using UnityEngine;

/// <summary>
/// <c> All the saved data about a particular level </c>
/// </summary>
public class ProgressData {
	/// <summary>
	/// Matched by map ID, so progress recorded for one map ID counts for every world that uses it.
	/// </summary>
	public string mapID;	// <c> the localized name of this map, i.e. Local_1 will be the same as completed in two different worlds</c>
	public int time;		// <c> the time that it took the player to complete the level </c>
	public int stars;		// <c> how many stars the player got on this level </c>
	public int moves;		// <c> number of blocks moved/swipes taken to complete the level </c>
	public int score;		// <c> completion score for this level </c>

	public ProgressData() {
		// All values start at zero and the ID at empty, which stands for a level with no saved
		// result.
		mapID = string.Empty;
		time = 0;
		stars = 0;
		moves = 0;
		score = 0;
	}
}
