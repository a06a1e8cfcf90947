/*
 * Shows the player's virtual coin amount as dotted text. It refreshes when coins change and when
 * the main menu updates the screen matching its parent camera's id, and Hide deactivates it for
 * that id. Sparrow is fetched lazily, and a missing instance leaves the text unchanged. Handlers
 * are attached in Awake and detached in OnDestroy.
 */
using UnityEngine;

public class Score : MonoBehaviour {

	int tysiac = 100000;
	int id;

	Sparrow _sparrow;
	
	void OnCoinChange(int old, int current)
	{
		if(_sparrow == null)
			_sparrow = Sparrow.GetInstance();
		if(_sparrow != null) {
			GetComponent<TextMesh>().text = DotString.Convert(_sparrow.VcGetAmount ());
		}
	}
	
	void OnUpdate (int _id)
	{
		if(id == _id){
			gameObject.SetActive(true);
			
			if(_sparrow == null)
				_sparrow = Sparrow.GetInstance();
			if(_sparrow != null) {
				GetComponent<TextMesh>().text = DotString.Convert(_sparrow.VcGetAmount ());	
			}
		}
	}
	
	void Hide(int _id)
	{
		if(id == _id){
			gameObject.SetActive(false);
		}
	}

	void OnDestroy () {
		EventDispatcherMainMenu.EventUpdate -= OnUpdate;
		EventDispatcherMainMenu.Hide -= Hide;
		SfpAPI.OnCoinChange -= OnCoinChange;
	}

	void Awake () {
		GetIdFromCamera();
		EventDispatcherMainMenu.EventUpdate				+= OnUpdate;
		EventDispatcherMainMenu.Hide				+= Hide;
		SfpAPI.OnCoinChange += OnCoinChange;
	}
	void GetIdFromCamera()
	{
		if (transform.parent &&
		    transform.parent.GetComponent<CameraMenuParametrs>())
			id = transform.parent.GetComponent<CameraMenuParametrs>().id;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
