using UnityEngine;

public class MoreGames : MenuButton {
	
	public SfAd _moreGames;
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {		
	}
	
	public override void OnTouch ()
	{
		// _moreGames must be assigned in the inspector.
		_moreGames.ShowAd();
	}
}
