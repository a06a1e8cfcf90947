using UnityEngine;

/// <summary>
/// The in-game HUD: the run's coins and the player's HP from GameManager.
/// </summary>
public class GUIStatsController : SingletonBehaviour<GUIStatsController>
{
	public TextMesh coinsText;
	public TextMesh hpText;

	// each frame: hits (CarBehaviour.Damage) and the truck's payout change them without a call here
	void Update()
	{
		UpdateCoins();
		UpdateHp();
	}

	public void UpdateCoins()
	{
		coinsText.text = DotString.Convert(GameManager.instance.coins);
	}

	public void UpdateHp()
	{
		hpText.text = Mathf.RoundToInt(Mathf.Clamp01(GameManager.instance.playerHP / Mathf.PI) * 100) + "%";
	}
}
