using UnityEngine;

/// <summary>
/// Ends the level on screen: the clear or failed popup, the score roll and the total score roll.
/// Sits on the grid's object, beside Grid and ScoreLogic.
/// </summary>
public class GameEndAnimation : MonoBehaviour {

	public PopupLogic gamePopup;	// <c> the scene's game popup, the PopupLogic that has a ScoreLogic </c>

	public void StartWin() {
		GetComponent<Grid>().BWin = true;
		AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_WIN);

		ScoreLogic scoreLogic = GetComponent<ScoreLogic>();
		gamePopup.ShowStageClearPopup();
		gamePopup.StartScoreAnimation(scoreLogic.GetScore().Get(), scoreLogic.GetStars().Get());
	}

	public void StartLose() {
		GetComponent<Grid>().BLose = true;
		gamePopup.ShowStageFailedPopup();
	}

	public void StartTotalScoreUpdate(int iScoreDiff) {
		gamePopup.StartTotalScoreAnimation(iScoreDiff);
	}
}
