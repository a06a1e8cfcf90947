/*
 * Scrolls three copies of a scenery piece along X, each one length apart, wrapping them so the
 * strip looks endless. The static loop factor scales the motion for every instance.
 */
using UnityEngine;

public class LoopedEnviroment : MonoBehaviour {
	public GameObject part;
	
	float currentOffset;
	
	public float speed = 1;
	public float length = 30;
	
	public static float loop = 1;
	
	GameObject[] parts = new GameObject[3];
	
	public float depthOffset = 30;

	// Use this for initialization
	void Start () {
	
		currentOffset = 0;
		
		parts[0] = part;
		
		
		for(int i=1; i <3 ;i++)
		{
			parts[i]= Instantiate(part)as GameObject;
			parts[i].transform.parent = part.transform.parent;
			parts[i].transform.localPosition = Vector3.zero;
			parts[i].transform.localRotation = Quaternion.identity;
		}
		
	}
	
	/// <summary>
	/// Only subtracts, so negative values pass through unchanged and a value equal to mod is kept.
	/// </summary>
	float Modulo(float val, float mod)
	{
		while(val > mod)
			val-=mod;
		return val;
	}
	
	
	// Update is called once per frame
	void Update () {
		
		for(int i =0; i<3; i++)
		{	
			currentOffset = loop*((i+1)*length + Time.time*speed);
			// Wraps into a 3 × length span; with length 30 and depthOffset 30, an offset of 95
			// becomes 5 and then −25.
			currentOffset = Modulo(currentOffset, 3*length)-depthOffset;
	
			parts[i].transform.localPosition = -currentOffset*Vector3.right;	
		}
	}
}
