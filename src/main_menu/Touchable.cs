using UnityEngine;

/// <summary>
/// A BoxCollider is required so the manager's raycast can hit the object. Unity adds one when this
/// is attached in the editor.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
/// <summary> 
/// Bazowa klasa która wykrywa kto został wybrany i wywołuje metodki czy jest on OnTouch czy OnHold 
/// 
/// Uwaga changelog klasy:
/// wersja 1.9 - uwaga szybki opis typów i zastosowania => dodanie pozycji onTouch) 
/// w higienicznej formie do kodu i kreacja adnotacji
/// wersja 1.5 - wprowadzenie OnTouch(Vector3 pos) => automatyczne dostarczanie miejsca kliknięcia
/// wersja 1.1 - wprowadzenie OnTouch() => automatyczne rozwiązanie sprawy ze słuchaczami na zdarzenie
/// wersja 1.0 - wprowadzenie Locked() => blokowanie wszystkich kliknięć
///
/// </summary> 
public abstract class Touchable : MonoBehaviour 
{
	/// <summary>
	/// Pole blokujące obiekt - jest łatwo dostępne w inpector'ze 
	/// </summary>
	public bool Locked = false; //odpowiada za lockowanie wszystkich elementów jakie chcemy - tylko 
	
	/// <summary>
	/// Metoda zostanie wywołana, gdy dostanie informacje o tym że ktoś kliknieł we wszystkie obiekty nad którymi znajdzie się kursor myszki (3D ray picking) 
	/// @see OnTouchEnd
	/// @see OnHold
	/// </summary>
	public abstract void OnTouch();
	
	/// <summary>
	/// Wersja metody pierwsze wywołująca OnTouch() z możliwością uzyskania punktu stuku
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	public virtual void OnTouch(Vector3 position)
	{
		// Needs a scene object named click with an AudioSource. Every touch plays it before
		// OnTouch runs, and an override that skips base loses the sound.
		GameObject.Find("click").audio.Play();
		// The manager calls this overload. Most subclasses override only the parameterless
		// OnTouch.
		OnTouch();
	}
	
	/// <summary>
	/// Called on finger 0's release over the object. Empty by default.
	/// </summary>
	public virtual void OnTouchEnd()
	{
	}
	
	/// <summary>
	/// Metoda wywoływana gdy przycisk jest przytrzymany 
	/// @see OnTouch
	/// @see OnTouchEnd
	/// </summary>
	public virtual void OnHold()
	{}
	
	/// <summary>
	/// Wersja metody pierwsze wywołująca OnHold() z możlaiwością uzyskania punktu stuku
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	public virtual void OnHold(Vector3 position)
	{
		// Ignores the position so subclasses may override either overload.
		OnHold();
	}
}
