/*
 * Turns its object on or off when the main-menu dispatcher shows or hides its id, and starts
 * hidden.
 */
using UnityEngine;

public class ShowHideInMenu : MonoBehaviour 
{
	public int id;
	
	void Awake()
	{
		// Subscribing in Awake rather than OnEnable keeps Show reaching the object while it is
		// inactive.
		EventDispatcherMainMenu.Show += Show;
		EventDispatcherMainMenu.Hide += Hide;
	}
	
	private void OnDestroy()
	{
		EventDispatcherMainMenu.Show -= Show;
		EventDispatcherMainMenu.Hide -= Hide;
	}
	
	void Show( int _id)
	{
		if(id == _id)
			gameObject.SetActive(true);
	}
	
	void Hide(int _id)
	{
		if(id == _id)
			gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () 
	{
		// Hidden at Start, after Awake has subscribed, so it returns only on a Show with its id.
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
