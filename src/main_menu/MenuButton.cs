/*
 * Base for touchable menu buttons that can be highlighted: Mark shows activeMesh and sets Marked,
 * and Unmark hides it again. Start hides the mesh and then calls Init for subclasses.
 */
using UnityEngine;

public abstract class MenuButton : Touchable {

	[HideInInspector]
	public bool Marked
	{
		get; set;
	}
	public bool remainMarked;
	public Material activeMaterial;
	public MeshRenderer activeMesh;
	public Material normalMaterial;
	public bool mark = true;
	
	protected virtual void Start () {
		
		if(activeMesh != null)
			activeMesh.renderer.enabled = false;
		Init();
	}	
	
	virtual protected void Init(){
	}
	
	public void Mark () {
		if(!mark)
			return;
		if(!remainMarked){
		}
		if(activeMesh != null){
			activeMesh.renderer.enabled = true;
		}
		Marked = true;
	}
	
	public void Unmark () {
		if(activeMesh != null){
			activeMesh.renderer.enabled = false;
		}
		Marked = false;
	}
	
}
