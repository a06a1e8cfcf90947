/*
 * Spawns the selected player car, points both cameras at it and keeps score, coins and a steadily
 * rising speed. When FixedUpdate sees playerHP at exactly 0, the game-over step runs. It disables
 * the player's colliders, stores the last results and the top three scores, reports events, pays
 * out coins and starts LoadMenu. LoadMenu slows time almost to a stop and then loads the menu
 * scene. Setting playerHP to -1 keeps that step from running twice.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameManager : SingletonBehaviour<GameManager> {
	
	private Sparrow _sparrow;

	public GameObject[] playerCarPrefabs;

	public GameObject playerVehiclePrefab;
	public GameObject coinTruckPrefab;
	
	[HideInInspector]
	public Transform playerTransform;

	[HideInInspector]
	public CoinTruckBehaviour coinTruckBehaviour;

	[HideInInspector]
	public CarBehaviour playerCarBehaviour;

	public int score = 0;
	public float nitro {
	  get {
		return playerCarBehaviour.nitro;
	  }
	  set {
		// The value is clamped to 0..1 and stored on the car, not here.
		playerCarBehaviour.nitro = Mathf.Clamp01(value);
	  }
	}

	private int coins_ = 0;
	public int coins {
	  get {
		return coins_;
	  }
	  set{
		// The setter treats value minus the old count as the gain and multiplies it by truckNo.
		// Example: coins_ 10, `coins++` passes 11, truckNo 3, so coins_ becomes 13 and score rises
		// by 15.
		coins_ += (value - coins_) * MobManager.instance.truckNo;

		score += MobManager.instance.truckNo * 5;
	  }
	}

	void Awake()
	{
		Time.fixedDeltaTime = 1f/50f;
		Time.timeScale = 1f;

		// The car is placed 300 units past the generator's start, at z -4700 with the default
		// -5000.
		GameObject p = Instantiate(playerCarPrefabs[PlayerPreferences.selectedCar], Vector3.forward * (StraightEndlessGenerator.startingGenerationZ + 300), Quaternion.identity) as GameObject;

		playerTransform = p.transform;
		p.name = "__PLAYER";

		Camera.main.GetComponent<StraightEndlessCamera>().target = playerTransform.rigidbody;
		Camera.main.GetComponent<CinemticCamera>().cameraTarget = playerTransform.rigidbody;

		playerCarBehaviour = playerTransform.GetComponent<CarBehaviour>();

		StartCoroutine(AddScoreForDistance());
	}
	
	public float speed = 5f;
	public float playerHP = Mathf.PI;
	public float acceleration = 0.1f;

	void OnEnable()
	{
		StraightEndlessGenerator.OnSegmentChange += OnSegmentChange;
	}
	
	public void CinematicCamera(bool cinematic, int direction = -1)
	{
	  Camera.main.GetComponent<CinemticCamera>().direction = direction;
	  Camera.main.GetComponent<StraightEndlessCamera>().enabled = !cinematic;
	  Camera.main.GetComponent<CinemticCamera>().enabled = cinematic;
	}
	
	void OnSegmentChange()
	{
	}
	
	public void AddCoin()
	{
	  coins++;
	  GUIStatsController.instance.UpdateCoins();
	}

	void OnDisable()
	{
		StraightEndlessGenerator.OnSegmentChange -= OnSegmentChange;
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 1f/50f;
	}
	
    void FixedUpdate()
	{
		// Speed grows linearly, by `acceleration` per second of game time.
		speed += acceleration*Time.fixedDeltaTime;

		if (playerHP == 0)
		{
			var rs = playerTransform.GetComponentsInChildren<Collider>();
			foreach(var c in rs)
			{
				c.enabled = false;
			}

			// Makes the equality check above fail from now on, so this block runs once.
			playerHP = -1;

			PlayerPreferences.lastScore = this.score;
			PlayerPreferences.lastSpeed = (int)(this.speed * 10);

			var scores = PlayerPreferences.GetHiScores();
			// Appends the current score as a fourth entry, sorts in descending order and keeps
			// three. Example: [50,30,20] with 40 gives [50,40,30]. Resizing pads any missing
			// entries with 0.
			Array.Resize(ref scores, 4);

			scores[3] = this.score;

			Array.Sort
			(
				scores,
				(int i1, int i2) => 
				{
					return i2.CompareTo(i1);
				}
			);

			Array.Resize(ref scores, 3);

			foreach(var score in scores)
			{
				Debug.Log("Hiscore " + score);
			}

			PlayerPreferences.SetHiScores(scores);
			PlayerPreferences.lastCoins = coins;
			SfpAPI.TrackEvent("hh-game-over", "trucks", (MobManager.instance.truckNo - 1) + "", "gold", coins);
			if(MobManager.instance.truckNo > 1)
            {
              SfpAPI.TrackEvent("hh-got-takedowns");
            } else {
              SfpAPI.TrackEvent("hh-no-takedowns");
            }
			if(_sparrow == null) {
				_sparrow = Sparrow.GetInstance();
			}
			if(_sparrow != null) {
				_sparrow.VcAddAmount(coins);
			}
			DeadlyExplosion.instance.PlayHere(playerTransform.rigidbody.position + new Vector3(0, 0.1f, 0) + (Vector3.forward * 0.3f));
			// Both calls use the string form because StopCoroutine by name only stops coroutines
			// that were started by name.
			StopCoroutine("LoadMenu");
			StartCoroutine("LoadMenu");
		}
	}

	IEnumerator LoadMenu()
	{
		Time.timeScale = 0.002f;
		// fixedDeltaTime is scaled with timeScale so physics still steps at the same real-time
		// rate: 0.02·0.002 = 0.00004.
		Time.fixedDeltaTime *= Time.timeScale;

		Camera.main.GetComponent<StraightEndlessCamera>().enabled = false;

		yield return new WaitForFixedUpdate();

		Camera.main.GetComponent<CinemticCamera>().enabled = true;

		yield return new WaitForSeconds(Time.fixedDeltaTime * Time.timeScale);

		// WaitForSeconds counts scaled time, so multiplying by timeScale gives real seconds:
		// 1.1·0.002 = 0.0022 game seconds, which is 1.1 real seconds.
		yield return new WaitForSeconds(1.1f * Time.timeScale);

		Camera.main.SendMessage("fadeOut");

		yield return new WaitForSeconds(0.5f * Time.timeScale);
		
		// Normal time is restored before the scene changes.
		Time.fixedDeltaTime = 1f/50f;
		Time.timeScale = 1f;

		yield return new WaitForEndOfFrame();
		LoopedEnviroment.loop = 1;
		Application.LoadLevel("menju");
	}

	IEnumerator AddScoreForDistance()
	{
		while(true)
		{
			score += 1;
			// Adds one point every 4/speed game seconds: every 0.8 s at speed 5, and more often as
			// speed rises.
			yield return new WaitForSeconds(4/speed);
		}
	}
}
