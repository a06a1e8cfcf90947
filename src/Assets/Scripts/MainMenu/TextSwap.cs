/*
 * Animates a TextMesh from its current text to a target string, one character per frame from the
 * left. Swap arms the animation. On the first frame, Update pads the shorter string with trailing
 * spaces and snapshots the shown text, then Iter copies one target character per frame until
 * progress reaches the end. The object also shows or hides itself for its menu id.
 */
using UnityEngine;

public class TextSwap : MonoBehaviour 
{
	public int id;
	
	public TextMesh textMesh;
	
	public string target;
	public int progress;
	char[] current;
	
	int hole;
	
	public bool finished = true;
	
	void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		GetIdFromCamera();
		// Hiding itself here still leaves Show able to reach it, because the subscription is in
		// Awake.
		Hide(id);
		EventDispatcherMainMenu.Show += Show;
		EventDispatcherMainMenu.Hide += Hide;
	}
	
	private void OnDestroy()
	{
		EventDispatcherMainMenu.Show -= Show;
		EventDispatcherMainMenu.Hide -= Hide;
	}
	
	private void GetIdFromCamera()
	{
		if(transform.parent && transform.parent.GetComponent<CameraMenuParametrs>())
			id = transform.parent.GetComponent<CameraMenuParametrs>().id;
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
	
	public void Swap(string _target)
	{
		target = _target;
		// Resetting progress to 0 makes the next Update pad against whatever text is showing, even
		// in the middle of a swap.
		finished = false;
		progress = 0;
	}
	
	// Use this for initialization
	void Start () 
	{
			
	}
	
	void Iter()
	{
		// Positions not yet copied keep the old characters, so the display shows the new prefix
		// followed by the old suffix.
		current[progress] = target[progress];
		textMesh.text = new string(current);
		
		progress++;
		
		if(progress == target.Length)
			finished = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!finished)
		{
			if(progress == 0)
			{
				// Target "OK" over "Score" gives -3, so three spaces pad the target to "OK   " and
				// blanks overwrite the old letters.
				hole = target.Length - textMesh.text.Length;
				
				while(hole < 0)
				{
					target = target.Insert(target.Length, " ");
					hole++;
				}
				
				while(hole > 0)
				{
					textMesh.text = textMesh.text.Insert(textMesh.text.Length, " ");
					hole--;
				}
				
				current = textMesh.text.ToCharArray();				
			}
			
			Iter();
		}
	}
}
