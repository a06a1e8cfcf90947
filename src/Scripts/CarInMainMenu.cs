/*
 * Shows one car out of carAddons at a time and keeps the shown index in step with the saved
 * selection and unlock flags in PlayerPreferences. Awake publishes the instance, Start loads the
 * saved car, and each index change made here ends in HideAndShow.
 */
using UnityEngine;

public class CarInMainMenu : MonoBehaviour {
	public CarAddons[] carAddons;
	public int currenCar;
	
	private static CarInMainMenu _instance;
	
	public CarAddons carAddonsForCurrentCar{
		get{
			return carAddons[currenCar];	
		}
	}
	
	public void ResetAllCars(){
		for(int i = 0; i < carAddons.Length; i ++){
			carAddons[i].ResetAddons();
		}
	}
	
	public static CarInMainMenu instance{
		get {
			return _instance;
		}
	}
	
	void Awake()
	{
		_instance = this;
	}
	void HideAndShow()
	{
		for(int i =0; i< carAddons.Length; i++)
		{
			if(i==currenCar)
			{
				carAddons[i].gameObject.SetActive(true);
				carAddons[i].ResetAddons();
			}else{
				carAddons[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void  NextCar(bool next)
	{
		if(next) {
			currenCar = (currenCar +=1)%carAddons.Length;
		}	
		else {
			// Adding the length before the modulo keeps the index non-negative: with 3 cars, index
			// 0 goes to -1, then (3 + -1) % 3 = 2.
			currenCar = (carAddons.Length+ (currenCar-=1))%carAddons.Length;
		}
		
		// A locked car is still shown, but only an unlocked one becomes the saved selection.
		if(PlayerPreferences.unlockedCars[currenCar])
			PlayerPreferences.selectedCar = currenCar;
		
		HideAndShow();
	}
	// Use this for initialization
	
	void Start () {
		currenCar = PlayerPreferences.selectedCar;
		HideAndShow();
	}
	
	public CarAddons GetCarAddons()
	{
		return carAddons[currenCar];
	}
	
	public int GetPrice()
	{
		if(!PlayerPreferences.unlockedCars[currenCar])
			return carAddonsForCurrentCar.gameObject.GetComponent<PartPrice>().price;
		else
			return 0;
	}
	
	public void UnlockCar()
	{
		PlayerPreferences.unlockedCars[currenCar] = true;
		PlayerPreferences.selectedCar = currenCar;
		PlayerPreferences.SavePreferences();
	}
	
	public void Reset()
	{
		// Walks the saved selection down to the nearest lower unlocked car, so the menu returns to
		// an owned car after browsing locked ones.
		while(!PlayerPreferences.unlockedCars[PlayerPreferences.selectedCar])
		{
			PlayerPreferences.selectedCar--;
		}
		currenCar = PlayerPreferences.selectedCar;
		HideAndShow();
	}
	
	void Update () {
		
	}
}
