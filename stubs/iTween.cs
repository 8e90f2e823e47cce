// Stand-in for the iTween tweening plug-in (not the real iTween): only Hash, MoveTo and ScaleTo
// with "position"/"scale" and "time", done by a small component that steps the object each frame.
using System.Collections;
using UnityEngine;

public class iTween
{
	/// <summary>
	/// Key/value pairs: Hash("position", end, "time", 1f).
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>
	/// Moves the object's world position to "position" over "time" seconds.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Tween(target, false, target.transform.position, (Vector3)args["position"], args);
	}

	/// <summary>
	/// Scales the object (localScale) to "scale" over "time" seconds.
	/// </summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Tween(target, true, target.transform.localScale, (Vector3)args["scale"], args);
	}

	static void Tween(GameObject target, bool scale, Vector3 from, Vector3 to, Hashtable args)
	{
		iTweenStep step = target.AddComponent<iTweenStep>();
		step.scale = scale;
		step.from = from;
		step.to = to;
		step.time = Seconds(args);
	}

	static float Seconds(Hashtable args)
	{
		return args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
	}
}

/// <summary>
/// One running tween: lerps from "from" to "to" by elapsed / time, then removes itself.
/// </summary>
public class iTweenStep : MonoBehaviour
{
	public bool scale;
	public Vector3 from;
	public Vector3 to;
	public float time;
	float elapsed;

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = (time <= 0 || elapsed >= time) ? 1 : elapsed / time;
		Vector3 value = Vector3.Lerp(from, to, t);
		if (scale)
			transform.localScale = value;
		else
			transform.position = value;
		if (t >= 1)
			Destroy(this);
	}
}
