/*
 * Keeps a shared curvature offset for the bend shaders. In Start it collects every loaded material
 * whose shader name is in a fixed set. Each frame it moves the offset's x component toward a
 * randomly chosen target and writes the offset and a distance value into those materials. Other
 * scripts read `offset` through the static `instance`. Awake must run before Start, because Start
 * fills the list that Awake creates.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class CurvatureManager : MonoBehaviour 
{
	public Vector4 offset = Vector4.zero;

	public Vector4 DEBUG_offset = Vector4.zero;
	public bool DEBUG_UpdateCurve;

    public bool DisableDinamicCurvature;

	private System.Collections.Generic.List<Material> materials;

	public System.Random _rand = new System.Random();

	[System.Serializable]
	public class CurveParameters
	{
		public float MaxHorizontal = 30;
		public float MinHorizontal = -30;
		public float ChangeCurveSpeed= 1;
		public float Distance = 30;
	}

	public CurveParameters Parameters;

	public float nextChangeTimer;
	public float nextHorizontalCurve = 0;
	float horizontalStartPosition = 0;

	public float currentSpeed = 0;

	public static volatile CurvatureManager instance;

	void Awake()
	{
		materials = new System.Collections.Generic.List<Material>();
		// Set in Awake so scripts such as Kurvature can read `offset` from their own Start or
		// Update.
		instance = this;
	}

	// Use this for initialization
	void Start() {
		// Resources.FindObjectsOfTypeAll also returns loaded assets that are not in the scene.
		// Materials loaded after this call are never added, so SetCurve and SetDistance skip them.
		Material[] mats = (Material[])Resources.FindObjectsOfTypeAll(typeof (Material));
		foreach (Material m in mats)
		{
			if (m.shader.name == "Custom/Curved lightmapped" || m.shader.name == "QuantumTheory/CubeMapBendSpecLMCut"
				||m.shader.name == "Custom/bend lm spec"
				||m.shader.name == "Custom/bend lm spec map"
				||m.shader.name == "Custom/bend ambient"
				||m.shader.name == "Custom/bend spec"
				||m.shader.name == "Custom/Bend additive"
				)
				materials.Add(m);
		}
		SetCurve(offset);
		SetDistance(Parameters.Distance);
		// This call comes after the Parameters.Distance call, so _Dist ends up at 200.
		SetDistance(200);
		// Making the target equal the current x causes the first Update to pick a new target.
		nextHorizontalCurve = offset.x;
        
	}
	
	// Update is called once per frame
	void Update () 
	{
	  if(!DisableDinamicCurvature)
		{
          // A new target is picked only once x has landed exactly on the old one. The clamps below
          // make that equality exact. Example: x=0 with Max 30 gives target 15; reaching it gives
          // 30, which is clamped; then a Min -30 roll gives 30-15=15.
          if(nextHorizontalCurve == offset.x)
          {
              if(_rand.NextDouble() > 0.5)
              {
                 nextHorizontalCurve += Parameters.MaxHorizontal * 0.5f;
                    if(nextHorizontalCurve > Parameters.MaxHorizontal)
                        nextHorizontalCurve = Parameters.MaxHorizontal;
              } else {
                nextHorizontalCurve += Parameters.MinHorizontal * 0.5f;
                    if(nextHorizontalCurve < Parameters.MinHorizontal)
                        nextHorizontalCurve = Parameters.MinHorizontal;
              }
              if (nextHorizontalCurve < offset.x)
              {
                 // Holds the direction of travel, -1 or 1, not a position.
                 horizontalStartPosition = -1;
              }
              else
              {
                 horizontalStartPosition = 1;
              }
          }
			if (nextHorizontalCurve != offset.x)
			{
				float lerpStep = Time.deltaTime * (Parameters.ChangeCurveSpeed);
				// Lerp(a, a+dir, t) equals a + dir·t for t in [0,1], so x moves ChangeCurveSpeed
				// units per second. At speed 1, a move of 15 units takes about 15 seconds.
				offset.x = Mathf.Lerp(offset.x,offset.x+horizontalStartPosition,lerpStep);

				if(horizontalStartPosition==-1)
				{
					if(offset.x<nextHorizontalCurve)
						offset.x=nextHorizontalCurve;
				}
				else
				{
					if(offset.x>nextHorizontalCurve)
						offset.x = nextHorizontalCurve;
				}

				SetCurve(offset);

			}
            SetDistance(Parameters.Distance);
		    SetDistance(200);
		}
	}
    
    float GetHorizontalCurve()
    {
       // Returns a uniform value in [MinHorizontal, MaxHorizontal).
       return (((float)_rand.NextDouble() * (Parameters.MaxHorizontal - Parameters.MinHorizontal)) + Parameters.MinHorizontal);
    }
	
	void SetCurve(Vector4 value)
	{
		for(int i=0;i<materials.Count;i++)
		{
			materials[i].SetVector("_QOffset",value);
		}
	}
	
	void SetDistance(float value)
	{
		for(int i=0;i<materials.Count;i++)
		{
			materials[i].SetFloat("_Dist",value);
		}
	}
}
