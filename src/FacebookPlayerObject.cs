using UnityEngine;

/// <summary>
/// <c> Stores data different friends playing the game</c>
/// </summary>
public class FacebookPlayerObject {

	public int iScore = 0;							// <c> the sum of the scores of all the levels of a particular facebook user</c>
	public string strID = string.Empty;				// <c> the id of the facebook user </c>
	public string strName = string.Empty;			// <c> the name of the facebook user </c>
	
	/// <summary>
	/// Values are stored as given, with no checks for null or empty.
	/// </summary>
	public FacebookPlayerObject( string strID, string strName, int iScore ) {
		this.strID = strID;
		this.strName = strName;
		this.iScore = iScore;
	}
}
