using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message on screen (child "Text"), hidden again after the given time.
/// </summary>
public class Toast : MonoBehaviour
{
	public static Toast instance;

	/// <summary>Messages still showing; only the last Hide closes the text.</summary>
	int showing;

	void Awake()
	{
		instance = this;
	}

	public void ShowMessage(string text, float seconds)
	{
		GameObject textObject = transform.Find("Text").gameObject;
		textObject.SetActive(true);
		textObject.GetComponent<Text>().text = text;
		Debug.Log("Toast: " + text);
		showing++;
		Invoke("Hide", seconds);
	}

	void Hide()
	{
		showing--;
		if (showing <= 0)
		{
			showing = 0;
			transform.Find("Text").gameObject.SetActive(false);
		}
	}
}
