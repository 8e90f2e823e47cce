/*
 * Holds inspector-editable in-app purchase entries, each with product ID, type, price and value.
 */
using UnityEngine;

[System.Serializable]
public class IAPItem{
	public string productID;
	public PType productType;
	public float price;
	public int value;
}
public class Purchaser : MonoBehaviour {
	public IAPItem[] iapItems;
}
