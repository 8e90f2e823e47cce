using UnityEngine;

/// <summary>
/// On each hook. While the player is within reach (radius × PlayRange) its joint is in
/// Player.activeHooks, the hooks a tap can attach to; it leaves the list when the player is out of
/// reach, but not while it is the hook being held.
/// </summary>
public class HookTriggerScript : MonoBehaviour
{
	/// <summary>Reach in world units before the PlayRange multiplier: at PlayRange 1 the first hook, 5.66
	/// from where the ball starts, is in reach.</summary>
	public float radius = 6f;

	AnchoredJoint2D joint;

	void Start()
	{
		joint = GetComponent<AnchoredJoint2D>();
	}

	void Update()
	{
		if (Player.instance == null)
			return;
		bool listed = Player.instance.activeHooks.Contains(joint);
		if (InReach(Player.instance))
		{
			if (!listed)
				Player.instance.activeHooks.Add(joint);
		}
		else if (listed && Player.instance.currentHook != gameObject)
		{
			Player.instance.activeHooks.Remove(joint);
		}
	}

	bool InReach(Player player)
	{
		float reach = radius * GameController.GetGameController().PlayRange;
		Vector3 distance = player.transform.position - transform.position;
		distance.z = 0;
		return distance.magnitude <= reach;
	}

	/// <summary>
	/// Shows or hides the hook's action circle (child "circle").
	/// </summary>
	public void SetActionCircle(bool show)
	{
		Transform circle = transform.Find("circle");
		if (circle != null)
			circle.gameObject.SetActive(show);
	}

	/// <summary>
	/// Called when the player lets go of this hook: drops it from the list if the player has left
	/// its reach by then.
	/// </summary>
	public void DetachingFromHook(Player player)
	{
		if (!InReach(player))
			player.activeHooks.Remove(joint);
	}
}
