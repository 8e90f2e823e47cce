using UnityEngine;

/// <summary>
/// Side-by-side pages (the children, pageWidth apart); SetPages scrolls so one page is in view.
/// </summary>
public class SnapScrollRect : MonoBehaviour
{
	public float pageWidth = 1080;

	/// <summary>
	/// Places child i at x = (i - n) × pageWidth, so page n sits at the centre.
	/// </summary>
	public void SetPages(int n)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform page = transform.GetChild(i);
			Vector3 position = page.localPosition;
			position.x = (i - n) * pageWidth;
			page.localPosition = position;
		}
	}
}
