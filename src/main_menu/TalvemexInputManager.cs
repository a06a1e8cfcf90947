using UnityEngine;

/// <summary>
/// Manager do obsługi wszysktich elementów związanych z Inputem
/// Wersja alfa 
/// W grze umieszczony na GameManagerze
/// wymaga do tego żeby na kamerze był 
/// ExtendedClickableCamera
/// </summary>
[AddComponentMenu("Input/Manager")]
public class TalvemexInputManager : MonoBehaviour
{
	/// <summary>
	/// Raycasts only hit objects on these layers.
	/// </summary>
	public LayerMask layermask;

	
	public enum ESwipeDirection
	{
		NONE, UP, DOWN, RIGHT, LEFT, COUNT
	}
	

	public delegate void OnSwipe(ESwipeDirection swipeDirection);

	/// <summary>
	/// zdarzenie jak ktoś zrobi swipe 
	/// w prawo lub lewo i przejdzie swój próg w smsX
	/// </summary>
	public static OnSwipe Swipe;
	/// <summary>
	/// Start point of finger 0's last Began touch. It is kept until the next one.
	/// </summary>
	private Vector3 begSwipePosition;

	/// <summary>
	/// Compared against touch positions, so these are in screen pixels.
	/// </summary>
	public float swipeTreshholdX = 1.0f;
	public float swipeTreshholdY = 1.0f;
	
	/// <summary>
	/// Static, so the lock is shared by every manager and survives scene loads.
	/// </summary>
	private static bool itemsLocked= false;

	/// <summary>
	/// Metoda wyłączająca wszystkie klikalne obiekty
	/// </summary>
	public static void LockAllItems()
	{
		itemsLocked = true;
	}

	/// <summary>
	/// Metoda włączająca wszystkie klikalne obiekty
	/// </summary>
	public static void UnlockAllItems()
	{
		itemsLocked = false;
	}

	/// <summary>
	/// Metoda pokazująca czy currentnie wszystkie itemy są zablokowane
	/// </summary>
	public static bool ItemsLocked
	{
		get
		{
			return itemsLocked; 
		}
	}
	
	//caly mechanizm do czasowego blokowania placktów aby nie dostawał ktoś 
	//dwóch powierzipli w podobnym momencie czasu np. strzał: ół - gilotyna : ół - beton
	private static float itemLockTime;
	/// <summary>
	/// While true, Update counts itemLockTime down and unlocks at zero.
	/// </summary>
	private static bool imteLockTimeEnabled;

	/// <summary>
	/// Metoda blokuje wszystkie itemki na dany okres czasu
	/// </summary>
	public static void LockAllItemForTime(float sec =0.75f)
	{
		// Calling again restarts the timer at sec rather than adding to it.
		LockAllItems ();
		imteLockTimeEnabled = true;
		itemLockTime = sec;
	}

	/// <summary>
	/// Metoda obsługuje odliczanie - tylko w Update'cie
	/// </summary>
	private static void UpdataTimeLock()
	{
		// A lock from LockAllItems alone lasts until UnlockAllItems. Only the timed lock expires
		// here.
		if(!imteLockTimeEnabled)
			return;
		itemLockTime -= Time.deltaTime;
		if(itemLockTime > 0.0f)
			return;
		// Overshoot is dropped: 0.75 s at 0.02 s per frame unlocks after about 38 frames.
		itemLockTime = 0.0f;
		imteLockTimeEnabled = false;
		UnlockAllItems ();
	}

	void Start () 
	{
	}

	void Update () 
	{	
		// The timer runs before the lock check, so input is read in the same frame the timed lock
		// ends.
		UpdataTimeLock ();
		if(ItemsLocked)
			return;
		UpdateInput();
	}

	/// <summary>
	/// 
	/// Metoda aktualizująca zdarzenia takie jak: kliknięcie myszy i jej puszczenie 
	/// od razu z klikalnych obiektów dostanie info.
	/// 
	/// </summary>
	private void UpdateInput()
	{
		// Every finger's Began causes a tap, but swipes and touch ends follow finger 0 only.
		foreach(Touch touch in Input.touches)
		{
			if(touch.phase == TouchPhase.Began)
			{
				UpdateTouch(touch.position);		
				//uwaga dodaje tylko jakiąś pierwszy touch i to jest dodawany tylko raz gdy go uchwycono
				//przy nowym dotyku wiadomo że to dodanie zostanie powtórzone przez nowy dotyk
				if(touch.fingerId == 0 ) 
				{
					UpdateSwipeBegin(touch.position); 
				}
		
			}else if(touch.phase == TouchPhase.Stationary)
			{
				// Stationary and Moved are both treated as a hold at the current position.
				UpdateHold(touch.position);
			}else if(touch.phase == TouchPhase.Moved)
			{
				UpdateHold(touch.position);
			} else if (touch.phase == TouchPhase.Ended) 
			{
				//uwaga dodaje tylko jakiąś pierwszy touch i to jest dodawany tylko raz gdy go uchwycono
				//przy nowym dotyku wiadomo że to dodanie zostanie powtórzone przez nowy dotyk
				if(touch.fingerId == 0 )
				{
					// Only finger 0's release is reported. Other fingers' releases are ignored.
					UpdateTouchEnd(touch.position);
					// Both axes are checked separately, so a diagonal can fire two swipes.
					UpdateSwipeEnd(touch.position);
				}
			}
		}
		
	}

	/// <summary>
	/// Obsługa kliknięcia 
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateTouch(Vector3 position)
	{
		//znajduje wszystkie obiekty znajdujące się pod punktem kliknięcia korzystając z raycastowania
		position.z = 10.0f; //2 tak się dowało jak był 0
		//do castowania castujemy w punkt pod którym kliknięto 
		//bierze kolizję od klikącego z tablicy Touchable[]
		//powoduje to wywołanie metodki OnTouch na rzecz Touchable[dys] 
		//=> jeśli na tablicy wciąż jest ten sam punkt to eventy tyłko jednokrotnie są nadawane
		//na przykład klikanie kilka razy w jakiś adnotacje nie spowoduje wywołania 25 razy 
		//przez tych samych słuchaczy
		Touchable[] touchables = FindTouchable(position);
		// FindTouchable returns at most one object, so each tap reaches at most one touchable.
		foreach(Touchable elm in touchables)
		{
			if(!elm.Locked)
			{
				// Locked objects get no call but still trigger OnLockedItemClicked.
				elm.OnTouch(position);
				OnItemClicked();
			}
			else
			{
				OnLockedItemClicked();
			}
		}
	}
	
	/// <summary>
	/// Obsługa puszczenia przycisku myszy
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateTouchEnd(Vector3 position)
	{
		//znajduje wszystkie obiekty znajdujące się pod punktem kliknięcia korzystając z raycastowania
		//do castowania castujemy w punkt pod którym kliknięto 
		//bierze kolizję od klikącego z tablicy Touchable[]
		//powoduje to wywołanie metodki OnTouchEnd na rzecz Touchable[dys] 
		Touchable[] touchables = FindTouchable(position);
		foreach(Touchable elm in touchables)
		{
			if(!elm.Locked)
			{
				elm.OnTouchEnd();
				OnItemClicked();
			}
			else
			{
				OnLockedItemClicked();
			}
		}
	}
	
	/// <summary>
	/// Obsługa przytrzymania przyciksu na obserwowanym przycisku
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateHold(Vector3 position)
	{
		Touchable[] touchables = FindTouchable(position);
		foreach(Touchable elm in touchables)
		{
			if(!elm.Locked)
			{
				// Hold has no locked-item callback.
				elm.OnHold(position); 
			}
		}
	}
	
	/// <summary>
	/// Metoda zapisuje miejsce w momencie rozpoczęcia swipa
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateSwipeBegin(Vector3 position)
	{
		begSwipePosition = position;
	}
	
	/// <summary>
	/// Metoda oblicza różnicę miejsc by na podstawie tego
	/// nadać zdarzenia oparte o swipa
	/// </summary>
	/// <param name="endSwipePosition">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateSwipeEnd(Vector3 endSwipePosition)
	{
		float end_x = endSwipePosition.x;
		float end_y = endSwipePosition.y;
		float beg_x = begSwipePosition.x;
		float beg_y = begSwipePosition.y;
		float difX = end_x - beg_x;
		float difY = end_y - beg_y;
		// Uses >=, so a move exactly at the threshold counts: with 1, a 1 pixel move right raises
		// RIGHT.
		if(Mathf.Abs(difX) >= swipeTreshholdX)
		{
			if(difX >0)
			{
				// Swipe is null until something subscribes.
				if(Swipe!=null)
					Swipe(ESwipeDirection.RIGHT);
			}else
			{
				if(Swipe!=null)
					Swipe(ESwipeDirection.LEFT);
			}
		}
		if(Mathf.Abs(difY) >= swipeTreshholdY)
		{
			if(difY >0)
			{
				if(Swipe!=null)
					Swipe(ESwipeDirection.UP);
			}else
			{
				if(Swipe!=null)
					Swipe(ESwipeDirection.DOWN);
			}
		}
	}

	/// <summary>
	/// Metoda wyszukuje wszystkie itemy na które kursor myszy 
	/// najechał na podstawie ich pozycji na scenie
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	/// <returns>
	/// A <see cref="Touchable[]"/>
	/// </returns>
	private Touchable[] FindTouchable(Vector3 position)
	{
		Touchable touchable = null; 
		// Needs a camera tagged MainCamera, or Camera.main is null.
		Ray ray = Camera.main.ScreenPointToRay(position); 
		Touchable[] touchables = null;
		RaycastHit hit = new RaycastHit();
		// Rays reach 500 units.
		if(Physics.Raycast(ray,out hit,500, layermask)) 
		{
			touchables = new Touchable[1]; 
			GameObject obj = hit.transform.gameObject; 
			// The Touchable is read only from the object of hit.transform.
			touchable = obj.GetComponent<Touchable>();
			touchables[0] = touchable; //blokerka
		}else
		{
			// An empty array on a miss lets callers loop without a null check.
			touchables = new Touchable[0]; 
		}
		return touchables;
	}

	/// <summary>
	/// Metoda w Eventem potomnym do zrobienia czegoś w terenie
	/// jak kliknięto w wyłączony item itemsLocked = 1
	/// </summary>
	public virtual void OnLockedItemClicked()
	{
	}

	/// <summary>
	/// Metoda w Eventem potomnym do obsługi zdarzenia kliknięcia 
	/// w item dowolny
	/// przydatne do kontrolowania pozostałego czasu jednego ruchu z grucby!
	/// </summary>
	public virtual void OnItemClicked()
	{
	}
}
