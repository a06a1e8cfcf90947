/*
 * Fills the summary screen in Start with the top three high scores and the last run's speed, coins
 * and score from PlayerPreferences.
 */
using UnityEngine;

public class SetSummaryScreen : MonoBehaviour {
	
	public TextMesh a1;
	public TextMesh a2;
	public TextMesh a3;
	
	public TextMesh speed;
	public TextMesh gold;
	public TextMesh score;
	
	// Use this for initialization
	void Start () {
		// Without all three score rows nothing is filled, including the last-run fields.
		if( !a1  ||  !a2  || !a3 )
			return;
		
		a1.text = "1.   " +DotString.Convert(PlayerPreferences.GetHiScores()[0]);
		a2.text = "2.  " + DotString.Convert(PlayerPreferences.GetHiScores()[1]);
		a3.text = "3.  " + DotString.Convert(PlayerPreferences.GetHiScores()[2]);
		
		speed.text = DotString.Convert(PlayerPreferences.lastSpeed);
		gold.text = DotString.Convert(PlayerPreferences.lastCoins);
		score.text = DotString.Convert(PlayerPreferences.lastScore);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
