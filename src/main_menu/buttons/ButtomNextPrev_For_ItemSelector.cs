using UnityEngine;

public class ButtomNextPrev_For_ItemSelector : MenuButton {
	
	public bool next=true;
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public override void OnTouch ()
	{
		// Sets the direction on the parent's ItemSelector, then touches it.
		this.transform.parent.GetComponent<ItemSelector>().next = next;
		this.transform.parent.GetComponent<ItemSelector>().OnTouch();
	}
}
