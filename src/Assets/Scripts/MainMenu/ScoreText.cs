/*
 * Shows the first stored high score on a TextMesh and turns its object on or off when the
 * main-menu dispatcher shows or hides its menu id. The id comes from a parent's
 * CameraMenuParametrs when there is one.
 */
using UnityEngine;


public class ScoreText : MonoBehaviour 
{
	public int id;
	
	float scale;
	public bool start = true;
	
	private void GetIdFromCamera()
	{
		// Without such a parent, id keeps its Inspector value.
		if(transform.parent && transform.parent.GetComponent<CameraMenuParametrs>())
		{
			id = transform.parent.GetComponent<CameraMenuParametrs>().id;
		}
	}
	
	private void OnDestroy()
	{
		// The events are static, so removing the handlers stops them being called on a destroyed
		// object.
		EventDispatcherMainMenu.Show -= Show;
		EventDispatcherMainMenu.Hide -= Hide;
	}
	
	// Use this for initialization
	void Awake() 
	{
		GetIdFromCamera();
		
		EventDispatcherMainMenu.Show += Show;
		EventDispatcherMainMenu.Hide += Hide;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Index 0 is read once at Start, so a later change to the scores does not update the
		// label.
		GetComponent<TextMesh>().text = PlayerPreferences.GetHiScores()[0].ToString();
	}
	
	void Reset()
	{

	}
	
	void Show( int _id)
	{
		if(id == _id)
		{
			gameObject.SetActive(true);
			Reset();
		}
	}
	
	void Hide(int _id)
	{
		if(id == _id)
		{
			Reset();
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
