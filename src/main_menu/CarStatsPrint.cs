/*
 * Draws one stat bar for the car shown in the menu. It listens to the main menu's Show, Hide and
 * update events and reacts only to the id of the menu camera it is parented to. Each update
 * rewrites the bar's X scale from the current car and keeps Y and Z.
 */
using UnityEngine;

public class CarStatsPrint : MonoBehaviour {
	public CarStat type;
	
	public GameObject bar;
	public int id;
	float scale;
	public bool start=true;
	
	void GetIdFromCamera()
	{
		if (transform.parent &&
		    transform.parent.GetComponent<CameraMenuParametrs>())
			id = transform.parent.GetComponent<CameraMenuParametrs>().id;
	}

	void OnDestroy () {
		EventDispatcherMainMenu.Show -= Show;
		EventDispatcherMainMenu.Hide -= Hide;
		EventDispatcherMainMenu.EventUpdate -= OnUpdate;
	}

	void Awake () {
		GetIdFromCamera();
		EventDispatcherMainMenu.Show				+= Show;
		EventDispatcherMainMenu.Hide				+= Hide;
		EventDispatcherMainMenu.EventUpdate		+= OnUpdate;
	}

	void Start () {
	
	}



	void Reset () {
		
		
	}
	void Show(int _id) {
		OnUpdate(_id);
	}
	void Hide(int _id)
	{
		if(id == _id)
		{
			Reset();
			gameObject.SetActive(false);
		}
	}
	void OnUpdate(int _id) {
		if(id == _id){
			gameObject.SetActive(true);
			
			if(type == CarStat.DURABILITY && bar)
			{
				// Durability width is DamageResistance times 25, so 0.1 gives a width of 2.5.
				bar.transform.localScale =  bar.transform.localScale.y * Vector3.up +
				bar.transform.localScale.z *Vector3.forward + Vector3.right*(CarInMainMenu.instance.carAddonsForCurrentCar.gameObject.GetComponent<CarBehaviour>().DamageResistance*25);
			}
			
			
			if(type == CarStat.STEARING && bar)
			{
				// Steering width is 4 × (StrafeSpeed − 3), so a StrafeSpeed of 3.5 gives 2.
				bar.transform.localScale =  bar.transform.localScale.y * Vector3.up +
				bar.transform.localScale.z *Vector3.forward + Vector3.right*(4*(-3+CarInMainMenu.instance.carAddonsForCurrentCar.gameObject.GetComponent<CarBehaviour>().StrafeSpeed));
			}
			if(type == CarStat.SPEED && bar)
			{
				// Speed width comes from the car index, not from the car's data: 2 × (0.7 +
				// index/4), so car 0 gives 1.4 and car 2 gives 2.4.
				bar.transform.localScale =  bar.transform.localScale.y * Vector3.up +
				bar.transform.localScale.z *Vector3.forward + Vector3.right*(2*(0.7f+CarInMainMenu.instance.currenCar/4f));
			}
		}
	}


	// Update is called once per frame
	void Update () {
	}
}
