/*
 * Full-screen IMGUI test ad that survives scene loads and pauses the game by holding
 * Time.timeScale at 0 while it exists. The player either collects the reward or skips, and both
 * paths destroy the object. OnDestroy then restores the saved time scale and reports show-done to
 * the integration that spawned it.
 */
using UnityEngine;


public class TestAdUnit : MonoBehaviour {
	/*
	 * A prototype test ad implementation.
	 */
	
	public int virtualCurrency = 0;
	public string uidVirtualGood;
	public int amount;
	public string placement;
	public SfLibAdIntegrationEditor integrator;
	private float timeScaleSaved;
		
	private void Start() {
		DontDestroyOnLoad(gameObject);
		timeScaleSaved = Time.timeScale;
		Time.timeScale = 0f;
	}
		
	private bool isAwarded() {
		if (virtualCurrency > 0) {
			return true;
		}
		if (uidVirtualGood != null && amount > 0) {
			return true;
		}
		return false;
	}
		
	private void OnDestroy() {
		Time.timeScale = timeScaleSaved;
		// Send fire done after OnDestroy so we are sure the game continues after ad-show.
		integrator.forwardShowDone(placement);
	}
	
	/// <summary>
	/// Re-pauses if something else changes timeScale while the ad is up, saving that newer value so
	/// it is the one OnDestroy restores.
	/// </summary>
	private void Update() {
		if (Time.timeScale != 0f) {
			timeScaleSaved = Time.timeScale;
			Time.timeScale = 0f;	
		}
	}
		
	private void OnGUI() {
		GUI.Box(new Rect (0,0,Screen.width, Screen.height), "Test Ad"+(isAwarded()? " (Rewarded)" : string.Empty));
		int y = Screen.height/2-100;
		int x1 = Screen.width/2-100;
		int x2 = Screen.width/2-200;
		int x3 = Screen.width/2;
		if (isAwarded()) {
			if (GUI.Button(new Rect(x2, y, 200, 200), "Collect reward")) {
				Debug.Log("TS: "+Time.timeScale);
				giveReward();
				Destroy(gameObject);
			}
			if (GUI.Button(new Rect(x3, y, 200, 200), "Skip Ad")) {
				Debug.Log("TS: "+Time.timeScale);
				Destroy(gameObject);
			}
		} else {
			if (GUI.Button(new Rect(x1, y, 200, 200), "Skip Ad")) {
				Destroy(gameObject);
			}
		}
	}
		
	/// <summary>
	/// A virtual good with a positive amount takes priority over currency. For example, a uid set
	/// with amount 3 and virtualCurrency 10 gives only the good.
	/// </summary>
	private void giveReward() {
		if (uidVirtualGood != null && amount > 0) {
			giveVGReward(uidVirtualGood, amount);
		} else if (virtualCurrency > 0) {
			giveVCReward(virtualCurrency);
		}
	}
		
	private void giveVCReward(int amount) {
		Sparrow sp = Sparrow.GetInstance();
		if (sp != null) {
			sp.VcReward(amount, "ad/editor");
		}
	}
		
	private void giveVGReward(string uid, int amount) {
		Debug.Log("Giving award "+uid+", "+amount);
		Sparrow sp = Sparrow.GetInstance();
		if (sp != null) {
			sp.VgReward(uid, amount, "ad/editor");
		}
	}

}
