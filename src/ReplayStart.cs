using UnityEngine;

/// <summary>
/// Spawns a replay ghost at this position half a second after start, then one every timespilt
/// seconds, and never stops.
/// </summary>
public class ReplayStart : MonoBehaviour {

	public float timespilt = 3f;
	// Use this for initialization
	void Start () {
		Invoke("CreatePlayerReplay", 0.5f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void CreatePlayerReplay(){
		var player = Instantiate (Resources.Load<GameObject>("Prefab/PlayerReplay"));
		player.transform.position = transform.position;
		player.transform.localScale = Vector3.one;
		// Re-invoking itself keeps the spawn loop going until this object is destroyed.
		Invoke("CreatePlayerReplay", timespilt);
	}
}
