/*
 * Turns swipes and arrow keys into commands for the player's car. Left and right change track by
 * -1 and +1, and Up and Down start turbo or braking on key down and stop it on key up. The swipe
 * handler is subscribed only while this component is enabled.
 */
using UnityEngine;

public class InputManager : MonoBehaviour 
{
	void OnEnable () {
		TalvemexInputManager.Swipe += OnSwipe;
	}

	void OnDisable () {
		TalvemexInputManager.Swipe -= OnSwipe;
	}

	void OnSwipe (TalvemexInputManager.ESwipeDirection direction) {
		if (direction == TalvemexInputManager.ESwipeDirection.LEFT) GameManager.instance.playerCarBehaviour.ChangeTrack(-1);
		if (direction == TalvemexInputManager.ESwipeDirection.RIGHT) GameManager.instance.playerCarBehaviour.ChangeTrack(1);
	}

	// Update is called once per frame
	void Update () {
		CarBehaviour car = GameManager.instance.playerCarBehaviour;
		if (Input.GetKeyDown(KeyCode.LeftArrow)) car.ChangeTrack(-1);
		if (Input.GetKeyDown(KeyCode.RightArrow)) car.ChangeTrack(1);
		if (Input.GetKeyDown(KeyCode.UpArrow)) car.StartTurbo();
		if (Input.GetKeyUp(KeyCode.UpArrow)) car.StopTurbo();
		if (Input.GetKeyDown(KeyCode.DownArrow)) car.StartBraking();
		if (Input.GetKeyUp(KeyCode.DownArrow)) car.StopBraking();
	}
}
