using UnityEngine;

/// <summary>
/// Manager do obs³ugi wszysktich elementów zwi¹zanych z Inputem
/// Wersja alfa 
/// W grze umieszczony na GameManagerze
/// wymaga do tego ¿eby na kamerze by³ 
/// ExtendedClickableCamera
/// </summary>
[AddComponentMenu("Input/Manager")]
public class TalvemexInputManager : MonoBehaviour
{
	public LayerMask layermask;

	
	public enum ESwipeDirection
	{
		NONE, UP, DOWN, RIGHT, LEFT, COUNT
	}
	

	public delegate void OnSwipe(ESwipeDirection swipeDirection);

	/// <summary>
	/// zdarzenie jak ktoœ zrobi swipe 
	/// w prawo lub lewo i przejdzie swój próg w smsX
	/// </summary>
	public static OnSwipe Swipe;
	private Vector3 begSwipePosition;

	public float swipeTreshholdX = 1.0f;
	public float swipeTreshholdY = 1.0f;
	
	private static bool itemsLocked= false;

	/// <summary>
	/// Metoda wy³¹czaj¹ca wszystkie klikalne obiekty
	/// </summary>
	public static void LockAllItems()
	{
		itemsLocked = true;
	}

	/// <summary>
	/// Metoda w³¹czaj¹ca wszystkie klikalne obiekty
	/// </summary>
	public static void UnlockAllItems()
	{
		itemsLocked = false;
	}

	/// <summary>
	/// Metoda pokazuj¹ca czy currentnie wszystkie itemy s¹ zablokowane
	/// </summary>
	public static bool ItemsLocked
	{
		get
		{
			return itemsLocked; 
		}
	}
	
	//caly mechanizm do czasowego blokowania placktów aby nie dostawa³ ktoœ 
	//dwóch powierzipli w podobnym momencie czasu np. strza³: ó³ - gilotyna : ó³ - beton
	private static float itemLockTime;
	private static bool imteLockTimeEnabled;

	/// <summary>
	/// Metoda blokuje wszystkie itemki na dany okres czasu
	/// </summary>
	public static void LockAllItemForTime(float sec =0.75f)
	{
		LockAllItems ();
		imteLockTimeEnabled = true;
		itemLockTime = sec;
	}

	/// <summary>
	/// Metoda obs³uguje odliczanie - tylko w Update'cie
	/// </summary>
	private static void UpdataTimeLock()
	{
		if(!imteLockTimeEnabled)
			return;
		itemLockTime -= Time.deltaTime;
		if(itemLockTime > 0.0f)
			return;
		itemLockTime = 0.0f;
		imteLockTimeEnabled = false;
		UnlockAllItems ();
	}

	void Start () 
	{
	}

	void Update () 
	{	
		UpdataTimeLock ();
		if(ItemsLocked)
			return;
		UpdateInput();
	}

	/// <summary>
	/// 
	/// Metoda aktualizuj¹ca zdarzenia takie jak: klikniêcie myszy i jej puszczenie 
	/// od razu z klikalnych obiektów dostanie info.
	/// 
	/// </summary>
	private void UpdateInput()
	{
		foreach(Touch touch in Input.touches)
		{
			if(touch.phase == TouchPhase.Began)
			{
				UpdateTouch(touch.position);		
				//uwaga dodaje tylko jaki¹œ pierwszy touch i to jest dodawany tylko raz gdy go uchwycono
				//przy nowym dotyku wiadomo ¿e to dodanie zostanie powtórzone przez nowy dotyk
				if(touch.fingerId == 0 ) 
				{
					UpdateSwipeBegin(touch.position); 
				}
		
			}else if(touch.phase == TouchPhase.Stationary)
			{
				UpdateHold(touch.position);
			}else if(touch.phase == TouchPhase.Moved)
			{
				UpdateHold(touch.position);
			} else if (touch.phase == TouchPhase.Ended) 
			{
				//uwaga dodaje tylko jaki¹œ pierwszy touch i to jest dodawany tylko raz gdy go uchwycono
				//przy nowym dotyku wiadomo ¿e to dodanie zostanie powtórzone przez nowy dotyk
				if(touch.fingerId == 0 )
				{
					UpdateTouchEnd(touch.position);
					UpdateSwipeEnd(touch.position);
				}
			}
		}
		
	}

	/// <summary>
	/// Obs³uga klikniêcia 
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateTouch(Vector3 position)
	{
		//znajduje wszystkie obiekty znajduj¹ce siê pod punktem klikniêcia korzystaj¹c z raycastowania
		position.z = 10.0f; //2 tak siê dowa³o jak by³ 0
		//do castowania castujemy w punkt pod którym klikniêto 
		//bierze kolizjê od klik¹cego z tablicy Touchable[]
		//powoduje to wywo³anie metodki OnTouch na rzecz Touchable[dys] 
		//=> jeœli na tablicy wci¹¿ jest ten sam punkt to eventy ty³ko jednokrotnie s¹ nadawane
		//na przyk³ad klikanie kilka razy w jakiœ adnotacje nie spowoduje wywo³ania 25 razy 
		//przez tych samych s³uchaczy
		Touchable[] touchables = FindTouchable(position);
		foreach(Touchable elm in touchables)
		{
			if(!elm.Locked)
			{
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
	/// Obs³uga puszczenia przycisku myszy
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateTouchEnd(Vector3 position)
	{
		//znajduje wszystkie obiekty znajduj¹ce siê pod punktem klikniêcia korzystaj¹c z raycastowania
		//do castowania castujemy w punkt pod którym klikniêto 
		//bierze kolizjê od klik¹cego z tablicy Touchable[]
		//powoduje to wywo³anie metodki OnTouchEnd na rzecz Touchable[dys] 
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
	/// Obs³uga przytrzymania przyciksu na obserwowanym przycisku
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
				elm.OnHold(position); 
			}
		}
	}
	
	/// <summary>
	/// Metoda zapisuje miejsce w momencie rozpoczêcia swipa
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	private void UpdateSwipeBegin(Vector3 position)
	{
		begSwipePosition = position;
	}
	
	/// <summary>
	/// Metoda oblicza ró¿nicê miejsc by na podstawie tego
	/// nadaæ zdarzenia oparte o swipa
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
		if(Mathf.Abs(difX) >= swipeTreshholdX)
		{
			if(difX >0)
			{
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
	/// najecha³ na podstawie ich pozycji na scenie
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
		Ray ray = Camera.main.ScreenPointToRay(position); 
		Touchable[] touchables = null;
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(ray,out hit,500, layermask)) 
		{
			touchables = new Touchable[1]; 
			GameObject obj = hit.transform.gameObject; 
			touchable = obj.GetComponent<Touchable>();
			touchables[0] = touchable; //blokerka
		}else
		{
			touchables = new Touchable[0]; 
		}
		return touchables;
	}

	/// <summary>
	/// Metoda w Eventem potomnym do zrobienia czegoœ w terenie
	/// jak klikniêto w wy³¹czony item itemsLocked = 1
	/// </summary>
	public virtual void OnLockedItemClicked()
	{
	}

	/// <summary>
	/// Metoda w Eventem potomnym do obs³ugi zdarzenia klikniêcia 
	/// w item dowolny
	/// przydatne do kontrolowania pozosta³ego czasu jednego ruchu z grucby!
	/// </summary>
	public virtual void OnItemClicked()
	{
	}
}
