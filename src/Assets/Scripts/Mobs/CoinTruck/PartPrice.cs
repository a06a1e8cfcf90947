/*
 * Holds a part's price, defaulting to 100, editable per object in the inspector.
 */
using UnityEngine;

public class PartPrice : MonoBehaviour
{
	public int price = 100;
}
