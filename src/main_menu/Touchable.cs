using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
/// <summary> 
/// Bazowa klasa która wykrywa kto zosta³ wybrany i wywo³uje metodki czy jest on OnTouch czy OnHold 
/// 
/// Uwaga changelog klasy:
/// wersja 1.9 - uwaga szybki opis typów i zastosowania => dodanie pozycji onTouch) 
/// w higienicznej formie do kodu i kreacja adnotacji
/// wersja 1.5 - wprowadzenie OnTouch(Vector3 pos) => automatyczne dostarczanie miejsca klikniêcia
/// wersja 1.1 - wprowadzenie OnTouch() => automatyczne rozwi¹zanie sprawy ze s³uchaczami na zdarzenie
/// wersja 1.0 - wprowadzenie Locked() => blokowanie wszystkich klikniêæ
///
/// </summary> 
public abstract class Touchable : MonoBehaviour 
{
	/// <summary>
	/// Pole blokuj¹ce obiekt - jest ³atwo dostêpne w inpector'ze 
	/// </summary>
	public bool Locked = false; //odpowiada za lockowanie wszystkich elementów jakie chcemy - tylko 
	
	/// <summary>
	/// Metoda zostanie wywo³ana, gdy dostanie informacje o tym ¿e ktoœ kliknie³ we wszystkie obiekty nad którymi znajdzie siê kursor myszki (3D ray picking) 
	/// @see OnTouchEnd
	/// @see OnHold
	/// </summary>
	public abstract void OnTouch();
	
	/// <summary>
	/// Wersja metody pierwsze wywo³uj¹ca OnTouch() z mo¿liwoœci¹ uzyskania punktu stuku
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	public virtual void OnTouch(Vector3 position)
	{
		GameObject.Find("click").audio.Play();
		OnTouch();
	}
	
	public virtual void OnTouchEnd()
	{
	}
	
	/// <summary>
	/// Metoda wywo³ywana gdy przycisk jest przytrzymany 
	/// @see OnTouch
	/// @see OnTouchEnd
	/// </summary>
	public virtual void OnHold()
	{}
	
	/// <summary>
	/// Wersja metody pierwsze wywo³uj¹ca OnHold() z mo¿laiwoœci¹ uzyskania punktu stuku
	/// </summary>
	/// <param name="position">
	/// A <see cref="Vector3"/>
	/// </param>
	public virtual void OnHold(Vector3 position)
	{
		OnHold();
	}
}
