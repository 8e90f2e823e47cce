using UnityEngine;

/// <summary>
/// A star pickup. Each star counts itself into StarsNumber when its level starts; the player's
/// touch adds one to CurStarsNumber, plays the star sound, refreshes the counter and hides it.
/// </summary>
public class StarTriggerScript : MonoBehaviour
{
	void Start()
	{
		GameController.GetGameController().StarsNumber++;
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == "Player")
		{
			GameController.GetGameController().CurStarsNumber++;
			CanvasScript cScript = FindObjectOfType<CanvasScript>();
			cScript.audioSource.PlayOneShot(cScript.stars);
			cScript.StarsNumUpdate();
			gameObject.SetActive(false);
		}
	}
}
