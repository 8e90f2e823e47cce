/*
 * Runs the player's ball in a swing level. It picks a skin, plays a short countdown, then either
 * turns mouse input into hook grabs and releases or replays a stored trace. Awake sets the sprites
 * and trail colours. Start hides and freezes the ball and schedules CountTime. CountTime sets up
 * the recording and ghost clones, then schedules ActionOver, which lets the ball move. Update
 * handles live input; FixedUpdate records one frame per physics step or plays one back. OverGame
 * and WinGame end the run: they cap the trace, store its numbers times 100 as whole values,
 * serialize it to JSON and send it with the time and star percentage.
 */
using MoreMountains.NiceVibrations;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

public class Player : MonoBehaviour, PlayData
{
	/// <summary>
	/// JSON of the last trace, filled by OverGame or WinGame; holding C and releasing R in Update
	/// saves it under the current Time.time.
	/// </summary>
	public string actionRecString = string.Empty;
	/// <summary>
	/// One-based skin number: it builds the atlas sprite names and indexes trailColor at curSkin -
	/// 1, so skin 1 uses the first colour.
	/// </summary>
	private int curSkin = 1;
	/// <summary>
	/// Per-skin trail colours; Awake overwrites the alpha of the chosen entry in place.
	/// </summary>
	private Color[] trailColor = new Color[]
	{
		new Color(250 / 255f,43 / 255f,45 / 255f),
		new Color(234 / 255f,126 / 255f,30 / 255f),
		new Color(247 / 255f,190 / 255f,10 / 255f),
		new Color(221 / 255f,71 / 255f,112 / 255f),
		new Color(56 / 255f,188 / 255f,156 / 255f),
		new Color(71 / 255f,57 / 255f,109 / 255f),
		new Color(174 / 255f,40 / 255f,47 / 255f),
		new Color(23 / 255f, 109 / 255f, 193 / 255f),
		new Color(147 / 255f,211 / 255f,30 / 255f)
	};
	public int GetCurSkin()
	{
		return curSkin;
	}

	public bool GetIsPlay()
	{
		return true;
	}
	/// <summary>
	/// Set in Awake; DetachingFromHook passes it to the hook script, and OverGame spawns its effect
	/// at its position.
	/// </summary>
	public static Player instance;

	public GameObject[] hooks;
	/// <summary>
	/// The only source AttachingToHook picks from; a tap does nothing while it is empty.
	/// </summary>
	public List<AnchoredJoint2D> activeHooks;
	public PhysicsMaterial2D physicsMaterial;
	public Sprite activehookSprite;
	public Sprite deactivehookSprite;
	public Sprite playerBallSprite;
	public Sprite playerFinishLift;
	public Sprite playerFinishRight;
	public Vector3 startPos;
	public GameObject currentHook;
	/// <summary>
	/// Hook grabbed last time; grabbing the same hook again keeps the ball's speed but skips the
	/// extra tangential boost in AttachingToHook.
	/// </summary>
	public GameObject OldCurrentHook;
	/// <summary>
	/// Holds a prefab until CountTime replaces it with its own instance, which ActionOver then
	/// hides.
	/// </summary>
	public GameObject m_bolleffect;
	public GameObject overEffect;

	LineRenderer line;
	TrailRenderer trail;
	public Rigidbody2D rb2d;
	float rotationSpeed;
	SpriteRenderer playerSpriteRenderer;
	bool isMoving;
	bool gameOver;
	Vector2 velocity;
	Vector2 lastPos;
	CanvasScript cScript;

	/// <summary>
	/// Runs before Start, which reads playerBallSprite and playerFinishLift, so the skin must be
	/// chosen here first.
	/// </summary>
	private void Awake()
	{
		instance = this;
		curSkin = Prefs.CurSkin;
		if (GameController.GetGameController().isMe)
		{
			// The integer Random.Range excludes its upper bound, so with SkinNumber 5 this gives a
			// skin from 1 to 5.
			curSkin = UnityEngine.Random.Range(0, Prefs.SkinNumber) + 1;
		}
		SpriteAtlas atlas = Resources.Load<SpriteAtlas>("play");
		playerBallSprite = atlas.GetSprite(string.Format("Ball{0}", curSkin));
		playerFinishLift = atlas.GetSprite(string.Format("character{0}01", curSkin));
		playerFinishRight = atlas.GetSprite(string.Format("character{0}03", curSkin));
		trail = GetComponent<TrailRenderer>();
		// Color is a value type, so startColor keeps alpha 1 when the array entry is then set to 0
		// for endColor; the trail fades out along its length.
		trailColor[curSkin - 1].a = 1;
		trail.startColor = trailColor[curSkin - 1];
		trailColor[curSkin - 1].a = 0;
		trail.endColor = trailColor[curSkin - 1];
		overEffect.transform.Find("characterOver").GetComponent<SpriteRenderer>().sprite = playerBallSprite;
		nameObject = transform.Find("name");
	}
	/// <summary>
	/// Callback for LoadRaceReplay. Each call raises urlPlayNumber, and only calls 1 to 4 do
	/// anything. A non-empty record spawns one clone fed with its frames and requests the next
	/// replay with the new number. A null or empty record ends the chain.
	/// </summary>
	void CreateUrlPlay(string str)
	{
		urlPlayNumber++;
		if (urlPlayNumber <= 4)
		{
			PlayerMovieDataList ri = UserData.GetManager().GetRecJsonFromUrl(str);
			if (ri != null && ri.d.Length > 0)
			{
				GameObject clone = Instantiate(Resources.Load<GameObject>("Prefab/PlayerClone"));
				clone.transform.position = transform.position;
				clone.transform.localScale = Vector3.one;
				clone.transform.Find("PlayerClone").GetComponent<PlayerClone>().actionTimeRec = ri.d;
				UrlController.instance.LoadRaceReplay((199 + Prefs.RaceLevel).ToString(), urlPlayNumber, CreateUrlPlay);
			}
		}
	}

    /// <summary>
    /// Waits 0.5 s, then spawns ghost clones. Secret scenes (name contains "s") and numbered scenes
    /// up to 100 get one clone numbered 1. Higher numbers get five clones numbered 1 to 5, 0.5 s
    /// apart. Names without "s" must parse as integers.
    /// </summary>
    IEnumerator CreatePlayerClones()
    {
		yield return new WaitForSeconds(0.5f);
		string name = SceneManager.GetActiveScene().name;
		if (name.Contains("s") || int.Parse(name) <= 100)
		{
			GameObject clone = Instantiate(Resources.Load<GameObject>("Prefab/PlayerClone"));
			clone.transform.position = transform.position;
			clone.transform.localScale = Vector3.one;
			clone.transform.Find("PlayerClone").GetComponent<PlayerClone>().number = 1;
		}
        else
        {
            for (int i = 1; i < 6; i++)
            {
				GameObject clone = Instantiate(Resources.Load<GameObject>("Prefab/PlayerClone"));
				clone.transform.position = transform.position;
				clone.transform.localScale = Vector3.one;
				clone.transform.Find("PlayerClone").GetComponent<PlayerClone>().number = i;
				yield return new WaitForSeconds(0.5f);
			}
        }
	}
	/// <summary>
	/// Caches components that the later steps rely on, then copies the controller's isMovie into
	/// isGameMovie.
	/// </summary>
	void Start()
	{
		gameOver = false;
		rotationSpeed = 1000;
		startPos = transform.position;
		line = GetComponent<LineRenderer>();
		rb2d = GetComponent<Rigidbody2D>();
		playerSpriteRenderer = GetComponent<SpriteRenderer>();
		playerSpriteRenderer.sprite = playerBallSprite;
		cScript = FindObjectOfType<CanvasScript>();
		// Collected once; WinGame clears the AnchoredJoint2D on each, so every hook-tagged object
		// needs that component.
		hooks = GameObject.FindGameObjectsWithTag("hook");
		m_camera = transform.Find("Camera").gameObject;
		m_camera.transform.Find("shendan").GetComponent<SpriteRenderer>().sprite = playerFinishLift;
		rb2d.bodyType = RigidbodyType2D.Static;
		// Hidden at scale zero and frozen as Static until ActionOver, 2 seconds after Start
		// (CountTime at 1.5, then 0.5 more).
		transform.localScale = Vector3.zero;
		Invoke("CountTime", 1.5f);
		GameController.GetGameController().isGameMovie = GameController.GetGameController().isMovie;
		StartCoroutine(StartSounds());
	}
	/// <summary>
	/// Plays "start" at 0.1 s and 0.6 s, then "go" at 1.1 s after Start.
	/// </summary>
	IEnumerator StartSounds()
	{
		AudioClip start = Resources.Load<AudioClip>("Sounds/start");
		AudioClip go = Resources.Load<AudioClip>("Sounds/go");
		yield return new WaitForSeconds(0.1f);
		for (int i = 0; i < 2; i++)
		{
			cScript.audioSource.PlayOneShot(start);
			yield return new WaitForSeconds(0.5f);
		}
		cScript.audioSource.PlayOneShot(go);
	}
	/// <summary>
	/// Live runs clear the recording list and seed it with the start pose as entry 0. Replay runs
	/// keep the list, and movieTimeCur starts at 1, so that seed is skipped.
	/// </summary>
	void CountTime()
	{
		m_bolleffect = Instantiate(m_bolleffect);
		m_bolleffect.transform.position = transform.position;
		m_bolleffect.transform.Find("man").GetComponent<SpriteRenderer>().sprite = playerFinishLift;
		m_bolleffect.transform.Find("ball").GetComponent<SpriteRenderer>().sprite = playerBallSprite;
		GameObject obj = Instantiate(Resources.Load<GameObject>("Prefab/JianTou"));
		obj.transform.position = new Vector3(-0.4f, 5, 0);
		Invoke("ActionOver", .5f);
		// Takes the controller's own list, so frames recorded here are the ones the controller
		// holds when LevelMovie reloads the scene into replay.
		actionTimeRec = GameController.GetGameController().actionTimeRec;
		finishLine = GameObject.FindGameObjectsWithTag("Finish");
		isVideo = GameController.GetGameController().isMovie;
		if (!isVideo)
		{
			actionTimeRec.Clear();
			PlayerMovieData playerMovieData = new PlayerMovieData();
			playerMovieData.p = transform.position;
			playerMovieData.a = transform.rotation;
			actionTimeRec.Add(playerMovieData);
			StartCoroutine(CreatePlayerClones());
		}

		Application.targetFrameRate = 60;
		// Uses float division: levels up to 5 get range 2, levels 6 to 15 fall linearly (level 10
		// gives 2 - 5/10 = 1.5, level 15 gives 1), and later levels get 1.
		if (Prefs.CurLevel <= 5)
		{
			GameController.GetGameController().PlayRange = 2;
		}
        else if (Prefs.CurLevel <= 15)
        {
			GameController.GetGameController().PlayRange = 2 - (Prefs.CurLevel - 5) / 10f;
        }
        else
        {
			GameController.GetGameController().PlayRange = 1;
        }
		string name = SceneManager.GetActiveScene().name;
		// Same scene test as CreatePlayerClones: numbered scenes above 100 also start the online
		// replay chain with urlPlayNumber at 0.
		if (!name.Contains("s") && int.Parse(name) > 100)
		{
			if (UrlController.instance != null)
			{
				UrlController.instance.LoadRaceReplay((199 + Prefs.RaceLevel).ToString(), urlPlayNumber, CreateUrlPlay);
			}
		}
	}
	/// <summary>
	/// From here on, m_iseffect lets input, the timer, recording and playback run. In replay the
	/// body becomes Kinematic, so gravity does not act while FixedUpdate writes positions from the
	/// trace.
	/// </summary>
	void ActionOver()
	{
		transform.localScale = Vector3.one * .2f;
		rb2d.bodyType = RigidbodyType2D.Dynamic;
		m_bolleffect.SetActive(false);
		m_iseffect = true;

		if (isVideo)
		{
            rb2d.bodyType = RigidbodyType2D.Kinematic;
		}
		if (GameController.GetGameController().IsStartMagnet)
		{
			// Invoke takes seconds, so a magnet started with the level keeps range 5 for 30000
			// seconds.
			MagnetTime(5, 30000);
		}
	}
	/// <summary>
	/// Number of magnet timers still running. With calls at t=0 and t=3, each lasting 5, the first
	/// MagnetOver at 5 drops the count to 1 and keeps the range; the one at 8 resets it.
	/// </summary>
	int magnetNumber;
	/// <summary>
	/// Applies the new range at once, even if an earlier magnet is still running; the latest call's
	/// size wins.
	/// </summary>
	public void MagnetTime(float size,float time)
    {
		magnetNumber++;
		GameController.GetGameController().PlayRange = size;
		CamFollow.instance.magnet.gameObject.SetActive(true);
		Invoke("MagnetOver", time);
	}
	void MagnetOver()
    {
		magnetNumber--;
		if (magnetNumber == 0)
		{
			GameController.GetGameController().PlayRange = 1;
			CamFollow.instance.magnet.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Sorts active hooks into four quadrants around the ball: 0 ahead and above, 1 ahead and
	/// below, 2 behind and above, 3 behind and below. The nearest hook of the first non-empty
	/// quadrant in that order is taken, so a far hook ahead and above beats a close one behind. A
	/// hook still held is passed over ahead and above unless it is the only one there.
	/// </summary>
	void AttachingToHook()
	{
		// Each distance starts at 1000000 to mean "no hook yet". Because the comparison is <=, on
		// equal distances the later hook in the list wins.
		if (activeHooks.Count != 0)
		{
			if (cScript.guide != null)
				cScript.guide.SetActive(false);
			MMVibrationManager.Haptic(HapticTypes.MediumImpact);
			cScript.audioSource.PlayOneShot(cScript.swing);
			float[] distances = new float[] { 1000000, 1000000, 1000000, 1000000 };
			AnchoredJoint2D[] firstHooks = new AnchoredJoint2D[4];
			AnchoredJoint2D curHook = null;
			for (int i = 0; i < activeHooks.Count; i++)
			{
				float distance = (transform.position - activeHooks[i].transform.position).magnitude;
				if (activeHooks[i].transform.position.x >= transform.position.x)
				{
					if (activeHooks[i].transform.position.y >= transform.position.y)
					{
						if (currentHook != null)
						{
							if (currentHook == activeHooks[i].gameObject)
							{
								curHook = activeHooks[i];
								continue;
							}
						}
						if (distance <= distances[0])
						{
							firstHooks[0] = activeHooks[i];
							distances[0] = distance;
						}
					}
					else
					{
						if (distance <= distances[1])
						{
							firstHooks[1] = activeHooks[i];
							distances[1] = distance;
						}
					}
				}
				else
				{
					if (activeHooks[i].transform.position.y >= transform.position.y)
					{
						if (distance <= distances[2])
						{
							firstHooks[2] = activeHooks[i];
							distances[2] = distance;
						}
					}
					else
					{
						if (distance <= distances[3])
						{
							firstHooks[3] = activeHooks[i];
							distances[3] = distance;
						}
					}
				}
			}
			// Every hook lands in a quadrant or in curHook, and curHook refills quadrant 0 when it
			// is empty. So with a non-empty list firstHook is never null below, and the 10 default
			// is always replaced.
			if (firstHooks[0] == null)
			{
				if (curHook != null)
				{
					firstHooks[0] = curHook;
					distances[0] = (transform.position - curHook.transform.position).magnitude;
				}
			}
			AnchoredJoint2D firstHook = null;
			float minDistance = 10f;
			for (int i = 0; i < firstHooks.Length; i++)
			{
				if (firstHooks[i] != null)
				{
					firstHook = firstHooks[i];
					minDistance = distances[i];
					break;
				}
			}
			AnchoredJoint2D joint = firstHook;
			joint.connectedBody = rb2d;
			// Sets the spring length to the ball's current distance, so the grab starts from where
			// the ball is.
			if (firstHook.gameObject.GetComponent<SpringJoint2D>() != null)
				firstHook.gameObject.GetComponent<SpringJoint2D>().distance = minDistance;
			currentHook = firstHook.gameObject;
			currentHook.GetComponent<HookTriggerScript>().SetActionCircle(true);
			joint.GetComponent<SpriteRenderer>().sprite = activehookSprite;

			if (rb2d.velocity.x < 0)
				playerSpriteRenderer.sprite = playerFinishRight;
			else
				playerSpriteRenderer.sprite = playerFinishLift;

			isMoving = true;
			line.enabled = true;

			// FixedUpdate uses this as a countdown: for the next five physics steps it pulls the
			// ball 0.1 toward the hook.
			m_pull = 5;
			// DetachingFromHook sets the angular velocity to -180 times the speed when moving
			// right, so this recovers that release speed. Below 10 (leftward releases are
			// negative) it maps to a boost of 10, 10 to under 15 maps to 5, and 15 or more maps to
			// 0; the boost is then scaled by 0.3.
			float speed = -rb2d.angularVelocity / 180;
			Vector3 vv = currentHook.transform.position - transform.position;
			Vector3 left = Quaternion.Euler(0, 0, 90) * vv;
			Vector3 right = Quaternion.Euler(0, 0, -90) * vv;
			if (speed < 10)
			{
				speed = 10;
			}
			else
			{
				if (speed < 15)
				{
					speed = 5;
				}
				else
				{
					speed = 0;
				}
			}
			// left and right are the rope direction turned 90 degrees each way. The side within 90
			// degrees of the current velocity is kept, so the ball keeps its speed but moves at
			// right angles to the rope. The boost is added only when the hook differs from the
			// last one.
			if (Vector3.Angle(rb2d.velocity, left) < 90)
			{
				left.Normalize();
				vv = left * rb2d.velocity.magnitude;
				if (OldCurrentHook == null || OldCurrentHook != currentHook)
				{
					vv += left * speed * .3f;
				}
			}
            else
            {
				right.Normalize();
				vv = right * rb2d.velocity.magnitude;
				if (OldCurrentHook == null || OldCurrentHook != currentHook)
				{
					vv += right * speed * .3f;
				}
			}
			rb2d.velocity = vv;

			OldCurrentHook = currentHook;
		}
	}

	/// <summary>
	/// Frees every joint on the hook and restores the ball sprite. Spin then matches the direction
	/// of travel: moving right gives negative (clockwise) spin of 180 degrees per second per unit
	/// of speed, so speed 10 gives -1800.
	/// </summary>
	void DetachingFromHook()
	{
		isMoving = false;
		line.enabled = false;
		m_pull = 0;
		if (currentHook != null)
		{
			AnchoredJoint2D[] joints = currentHook.GetComponents<AnchoredJoint2D>();
			foreach (AnchoredJoint2D item in joints)
			{
				item.connectedBody = null;
			}
			currentHook.GetComponent<HookTriggerScript>().SetActionCircle(false);
			currentHook.GetComponent<HookTriggerScript>().DetachingFromHook(instance);
			currentHook.GetComponent<SpriteRenderer>().sprite = deactivehookSprite;
			playerSpriteRenderer.sprite = playerBallSprite;
			currentHook = null;
			if (rb2d.velocity.x > 0)
				rb2d.angularVelocity = -180 * rb2d.velocity.magnitude;
			else
				rb2d.angularVelocity = 180 * rb2d.velocity.magnitude;
		}
	}
	/// <summary>
	/// Counts Escape presses: the first shows a toast, and the next one quits.
	/// </summary>
	int quitNum;

	/// <summary>
	/// Frame being built: PlayGameUpdate writes the hook point into it during Update, and
	/// FixedUpdate creates and appends a new one each physics step before game over.
	/// </summary>
	PlayerMovieData playerMovieData;
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			quitNum++;
			if (quitNum >= 2)
			{
				Application.Quit();
			}
            else
            {
				Toast.instance.ShowMessage("Press again!",1.5f);
			}
		}
		if (Input.GetKey(KeyCode.C) && Input.GetKeyUp(KeyCode.R))
		{
			UserData.GetManager().SaveRecJson(Time.time.ToString(), actionRecString);
		}

		// In replay FixedUpdate moves the ball, so input handling is skipped; the name label still
		// follows.
		if (!isVideo)
		{
			PlayGameUpdate();
		}
		// The label sits one unit above the ball, and its world rotation is reset each frame, so
		// it stays upright while the ball spins.
		nameObject.position = transform.position + new Vector3(0, 1, -5);
		nameObject.rotation = Quaternion.Euler(0, 0, 0);
	}

	/// <summary>
	/// gameTime keeps counting after gameOver; OverGame and WinGame read it at the moment they run.
	/// </summary>
	void PlayGameUpdate()
	{
		if (m_iseffect) gameTime += Time.deltaTime;
		if (!gameOver && m_iseffect)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (cScript.guide1 != null)
				{
					if (cScript.guide1.activeInHierarchy)
					{
						cScript.guide1.transform.Find("1").gameObject.SetActive(false);
						cScript.guide1.transform.Find("2").gameObject.SetActive(true);
					}
				}
				// Clears any joint still holding the ball before AttachingToHook picks a hook.
				if (currentHook != null)
				{
					AnchoredJoint2D[] joints = currentHook.GetComponents<AnchoredJoint2D>();
					foreach (AnchoredJoint2D item in joints)
					{
						item.connectedBody = null;
					}
				}
				cScript.ClickScreen(Input.mousePosition);
				m_isstart = true;
				// Screen-pixel reference for horizontal swipes while on the rope.
				StartPoint = Input.mousePosition;
				AttachingToHook();
			}
			if (Input.GetMouseButtonUp(0))
			{
				DetachingFromHook();
				if (cScript.guide1 != null)
				{
					if (cScript.guide1.activeInHierarchy)
					{
						cScript.guide1.SetActive(false);
					}
				}
			}

			if (isMoving)
			{
				line.SetPosition(0, transform.position);
				line.SetPosition(1, currentHook.transform.position);
				// Every frame on the rope also stores the hook point, so the trace can redraw the
				// rope.
				playerMovieData.c = currentHook.transform.position;
				Vector3 toHook = currentHook.transform.position - transform.position;
				if (toHook.x < 0)
				{
					if (playerSpriteRenderer.sprite != playerFinishRight)
					{
						playerSpriteRenderer.sprite = playerFinishRight;
					}
				}
				else
				{
					if (rb2d.velocity.magnitude < 1)
					{
						if (playerSpriteRenderer.sprite != playerFinishLift)
						{
							playerSpriteRenderer.sprite = playerFinishLift;
						}
					}
				}
				toHook.Normalize();
				float angle = Mathf.Atan2(toHook.y, toHook.x) * Mathf.Rad2Deg;
				transform.rotation = Quaternion.Euler(0, 0, angle - 90);
				// Each 150-pixel drag moves StartPoint, so another full 150 pixels is needed for
				// the next push. A right drag adds 5 only when x velocity is in [-3, 5): 2 becomes
				// 7, while 6 or -4 stay unchanged. A left drag mirrors this.
				if (Input.mousePosition.x - StartPoint.x > 150)
				{
					StartPoint = Input.mousePosition;
					if (rb2d.velocity.x < 5)
					{
						if (rb2d.velocity.x >= -3)
							rb2d.velocity = rb2d.velocity + Vector2.right * 5;
					}
				}
				else if (Input.mousePosition.x - StartPoint.x < -150)
				{
					StartPoint = Input.mousePosition;
					if (rb2d.velocity.x > -5)
					{
						if (rb2d.velocity.x <= 3)
							rb2d.velocity = rb2d.velocity - Vector2.right * 5;
					}
				}
			}
			else
			{

				// After the first tap a free ball spins at least 360 degrees per second in its
				// current direction; zero spin counts as negative and becomes -360.
				if (m_isstart)
				{
					if (rb2d.angularVelocity < 360 && rb2d.angularVelocity > 0)
					{
						rb2d.angularVelocity = 360;
					}
					else if (rb2d.angularVelocity >= -360 && rb2d.angularVelocity <= 0)
					{
						rb2d.angularVelocity = -360;
					}
				}
			}
			// Clamps speed to 30 while keeping direction.
			if (rb2d.velocity.magnitude > 30f)
			{
				rb2d.velocity = rb2d.velocity.normalized * 30f;
			}
			// Falling is checked first, then passing the first Finish-tagged object's x, which
			// must exist. Above 22 the ball is held at y = 22 without changing its velocity.
			if (transform.position.y < -10)
			{
				OverGame();
			}
			else if (transform.position.x > finishLine[0].transform.position.x)
			{
				WinGame();
			}
			else if (transform.position.y > 22)
			{
				Vector3 position = transform.position;
				position.y = 22;
				transform.position = position;
			}
		}
		else
		{
			// Only WinGame sets overVelocity, so after a win the ball drifts 0.05 units per frame
			// along its final heading; until then it is zero.
			transform.position += overVelocity;
		}
	}
	/// <summary>
	/// Physics steps of rope pull left, set to 5 on each grab and 0 on release.
	/// </summary>
	float m_pull = 0;
	float angle;
	int urlPlayNumber;
	/// <summary>
	/// Set by the first tap; until then a free ball keeps whatever spin it has.
	/// </summary>
	bool m_isstart;
	/// <summary>
	/// False until ActionOver; this blocks the timer, input, recording and playback during the
	/// countdown.
	/// </summary>
	bool m_iseffect;
	float gameTime;
	/// <summary>
	/// While the pull countdown runs, a ball more than 1 unit from the hook moves 0.1 closer along
	/// the line between them: at 3 units it ends at 2.9. z is zeroed first, so the hook's z carries
	/// over into the result.
	/// </summary>
	void FixedUpdate()
	{
		if (m_pull > 0)
		{
			m_pull--;
			Vector3 position = transform.position;
			position.z = 0;
			Vector3 direction = position - currentHook.transform.position;
			Vector3 temLength = direction;
			direction.Normalize();
			if (temLength.magnitude > 1)
			{
				temLength = temLength - direction * .1f + currentHook.transform.position;
				transform.position = temLength;
			}
		}

		cScript.TimeUpdate(gameTime);
		if (isVideo)
		{
			if (m_iseffect)
			{
				// Plays back one recorded entry per physics step. Positions and rotations are
				// divided by 100 to undo the whole-number scaling done on save, so replay
				// precision is 0.01 units.
				if (movieTimeCur < actionTimeRec.Count)
				{
					gameTime += Time.deltaTime;
					cScript.ProgressUpdate(transform);
					PlayerMovieData playerMovieData = actionTimeRec[movieTimeCur];
					transform.position = playerMovieData.p / 100;
					Vector3 hookPoint = playerMovieData.c / 100;
					transform.rotation = new Quaternion(playerMovieData.a.x / 100, playerMovieData.a.y / 100, playerMovieData.a.z / 100, playerMovieData.a.w / 100);
					movieTimeCur++;
					// A zero hook point marks a frame with no rope, since new entries keep c at
					// zero unless the ball was attached.
					if (hookPoint.x != 0 || hookPoint.y != 0)
					{
						line.enabled = true;
						line.SetPosition(0, transform.position);
						line.SetPosition(1, hookPoint);
						if (movieTimeCur < actionTimeRec.Count)
						{
							// Facing comes from comparing the next frame's x with this one; equal
							// x leaves the sprite unchanged.
							if (actionTimeRec[movieTimeCur].p.x < actionTimeRec[movieTimeCur - 1].p.x)
							{
								if (playerSpriteRenderer.sprite != playerFinishRight)
								{
									playerSpriteRenderer.sprite = playerFinishRight;
								}
							}
							else if (actionTimeRec[movieTimeCur].p.x > actionTimeRec[movieTimeCur - 1].p.x)
							{
								if (playerSpriteRenderer.sprite != playerFinishLift)
								{
									playerSpriteRenderer.sprite = playerFinishLift;
								}
							}
						}
					}
					else
					{
						line.enabled = false;
						if (playerSpriteRenderer.sprite != playerBallSprite)
						{
							playerSpriteRenderer.sprite = playerBallSprite;
						}
					}
				}
                else
                {
					// Reaching the end of the trace always ends through WinGame, whether the
					// recorded run was won or lost.
					WinGame();
                }
			}
		}
        else
        {
			if (m_iseffect)
			{
				// Only this line depends on the check. The hook point below is written whenever
				// the ball is on a rope, but entries are appended only before gameOver.
				if (!gameOver)
				playerMovieData = new PlayerMovieData();
				if (isMoving)
				{
					playerMovieData.c = currentHook.transform.position;
				}
				if (!gameOver)
				{
					playerMovieData.p = transform.position;
					playerMovieData.a = transform.rotation;
					actionTimeRec.Add(playerMovieData);
					cScript.ProgressUpdate(transform);
				}
			}
			
		}
	}
	/// <summary>
	/// Ignored before Start has found the canvas and after the run has ended; both tags act only
	/// while the level-complete panel is hidden.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (cScript == null)
			return;
		if (gameOver)
			return;
		if (collider.tag == "GameOver" && !cScript.levelCompleteGO.activeInHierarchy)
		{
			OverGame();
		}
		if (collider.tag == "Finish" && !cScript.levelCompleteGO.activeInHierarchy)
		{
			// Star counts are copied before WinGame, which reads them to compute the percentage.
			GameController.GetGameController().LevelStarsNumber = GameController.GetGameController().StarsNumber;
			GameController.GetGameController().LevelCurStarsNumber = GameController.GetGameController().CurStarsNumber;
			WinGame();
		}
	}
	/// <summary>
	/// Ends a lost run: clears the magnet, stops and freezes the body, hides the ball, spawns the
	/// over effect and opens the panel after 1 s. It then saves and sends the trace.
	/// </summary>
	public void OverGame()
	{
		GameController.GetGameController().PlayRange = 1;
		CamFollow.instance.magnet.gameObject.SetActive(false);
		GameController.GetGameController().IsStartMagnet = false;
		gameOver = true;
		trail.enabled = false;
		line.enabled = false;
		rb2d.velocity = Vector2.zero;
		rb2d.angularVelocity = 0f;
		rb2d.bodyType = RigidbodyType2D.Static;
		m_camera.transform.eulerAngles = Vector3.zero;
		playerSpriteRenderer.enabled = false;
		cScript.OverSource();
		cScript.Invoke("OverPanel", 1f);
		GameObject over = Instantiate(overEffect);
		over.transform.position = instance.transform.position;
		GameController.GetGameController().LevelStarsNumber = GameController.GetGameController().StarsNumber;
		GameController.GetGameController().LevelCurStarsNumber = GameController.GetGameController().CurStarsNumber;

		PlayerMovieDataList data = new PlayerMovieDataList();
		// Keeps only the first 5400 frames; longer runs lose their tail.
		if (actionTimeRec.Count > 5400)
        {
			actionTimeRec.RemoveRange(5400, actionTimeRec.Count - 5400);
		}
		data.d = actionTimeRec.ToArray();
		for (int i = 0; i < data.d.Length; i++)
		{
			// Scales each number by 100 and truncates it, so x = 1.237 is stored as 123; the
			// replay path divides it back to 1.23.
			data.d[i].p.x = (int)(data.d[i].p.x * 100);
			data.d[i].p.y = (int)(data.d[i].p.y * 100);
			data.d[i].p.z = (int)(data.d[i].p.z * 100);
			data.d[i].c.x = (int)(data.d[i].c.x * 100);
			data.d[i].c.y = (int)(data.d[i].c.y * 100);
			data.d[i].c.z = (int)(data.d[i].c.z * 100);
			data.d[i].a.x = (int)(data.d[i].a.x * 100);
			data.d[i].a.y = (int)(data.d[i].a.y * 100);
			data.d[i].a.z = (int)(data.d[i].a.z * 100);
			data.d[i].a.w = (int)(data.d[i].a.w * 100);
		}
		actionRecString = JsonUtility.ToJson(data);

		float picked = GameController.GetGameController().LevelCurStarsNumber;
		float total = GameController.GetGameController().LevelStarsNumber;
		// Star percentage: 3 of 4 gives 75, and a level with no stars counts as 100.
		float share = total == 0 ? 1 : picked / total;
		int starNum = (int)(share * 100);

		// Secret scenes are sent as "s" plus the secret level. Numbered scenes under 200 are sent
		// as CurLevel. Others are sent as 199 + RaceLevel, the same id used for the race replays.
		// The leading 0 marks a loss here; WinGame passes 1.
		if (SceneManager.GetActiveScene().name.Contains("s"))
		{
			UrlController.instance.UploadGameMove("Game", "LoseTime",
				new Dictionary<string, object>() 
				{ 
					{ "Level","s"+Prefs.SecretCurLevel},
					{ "Time", gameTime },
				}
				, null
			);
			UrlController.instance.SetLevelData(0, "s" + Prefs.SecretCurLevel, gameTime, starNum, actionRecString);
		}
		else if (int.Parse(SceneManager.GetActiveScene().name) < 200)
		{
			UrlController.instance.UploadGameMove("Game", "LoseTime",
				new Dictionary<string, object>()
				{
					{ "Level",Prefs.CurLevel},
					{ "Time", gameTime },
				}
				, null
			);
			UrlController.instance.SetLevelData(0, Prefs.CurLevel.ToString(), gameTime, starNum, actionRecString);
		}
        else
        {
			UrlController.instance.UploadGameMove("Game", "LoseTime",
				new Dictionary<string, object>()
				{
					{ "Level",199 + Prefs.RaceLevel},
					{ "Time", gameTime },
				}
				, null
			);
			UrlController.instance.SetLevelData(0, (199 + Prefs.RaceLevel).ToString(), gameTime, starNum, actionRecString);
		}
	}
	/// <summary>
	/// Ends a won run. In both modes it clears the magnet and every hook joint and tells the canvas
	/// the race is over. A live run then turns the ball to face its motion, freezes it and starts
	/// the drift. It also saves and sends the trace the way OverGame does, with result 1. A replay
	/// opens the panel sooner and clears the replay flags, so the next load plays live.
	/// </summary>
	public void WinGame()
	{
		GameController.GetGameController().PlayRange = 1;
		CamFollow.instance.magnet.gameObject.SetActive(false);
		GameController.GetGameController().IsStartMagnet = false;
		gameOver = true;
		trail.enabled = false;
		line.enabled = false;
		for (int i = 0; i < hooks.Length; i++)
		{
			hooks[i].GetComponent<AnchoredJoint2D>().connectedBody = null;
		}

		cScript.RaceEnd(this);

		if (!GameController.GetGameController().isMovie)
		{
            // The angle between the velocity and straight down, minus 180: moving straight right
            // gives 90 - 180 = -90 degrees.
            transform.localEulerAngles = new Vector3(0, 0, Vector3.Angle(rb2d.velocity.normalized, Vector3.down) - 180);
            rb2d.freezeRotation = true;
            cScript.Invoke("LevelCompletePanel", 2f);
            // Must be read before the next two lines zero the velocity, or the drift would be
            // zero.
            overVelocity = new Vector3(rb2d.velocity.normalized.x, rb2d.velocity.normalized.y) * 0.05f;
            rb2d.bodyType = RigidbodyType2D.Static;
            rb2d.velocity = Vector2.zero;
            cScript.WinSource();
            m_camera.SetActive(true);
            m_camera.transform.eulerAngles = Vector3.zero;
            PlayerMovieDataList data = new PlayerMovieDataList();
			if (actionTimeRec.Count > 5400)
			{
				actionTimeRec.RemoveRange(5400, actionTimeRec.Count - 5400);
			}
			data.d = actionTimeRec.ToArray();
            for (int i = 0; i < data.d.Length; i++)
            {
                data.d[i].p.x = (int)(data.d[i].p.x * 100);
                data.d[i].p.y = (int)(data.d[i].p.y * 100);
                data.d[i].p.z = (int)(data.d[i].p.z * 100);
                data.d[i].c.x = (int)(data.d[i].c.x * 100);
                data.d[i].c.y = (int)(data.d[i].c.y * 100);
                data.d[i].c.z = (int)(data.d[i].c.z * 100);
                data.d[i].a.x = (int)(data.d[i].a.x * 100);
                data.d[i].a.y = (int)(data.d[i].a.y * 100);
                data.d[i].a.z = (int)(data.d[i].a.z * 100);
                data.d[i].a.w = (int)(data.d[i].a.w * 100);
            }
            actionRecString = JsonUtility.ToJson(data);


            float picked = GameController.GetGameController().LevelCurStarsNumber;
            float total = GameController.GetGameController().LevelStarsNumber;
            float share = total == 0 ? 1 : picked / total;
            int starNum = (int)(share * 100);
            if (SceneManager.GetActiveScene().name.Contains("s"))
            {
                UrlController.instance.UploadGameMove("Game", "WinTime",
        new Dictionary<string, object>() 
					{ 
						{ "Level","s"+Prefs.SecretCurLevel},
						{ "Time", gameTime },
					}
        , null
    );
                UrlController.instance.SetLevelData(1, "s" + Prefs.SecretCurLevel, gameTime, starNum, actionRecString);
            }
            else if (int.Parse(SceneManager.GetActiveScene().name) < 200)
            {
                UrlController.instance.UploadGameMove("Game", "WinTime",
        new Dictionary<string, object>()
					{
						{ "Level",Prefs.CurLevel},
						{ "Time", gameTime },
					}
        , null
    );
                UrlController.instance.SetLevelData(1, Prefs.CurLevel.ToString(), gameTime, starNum, actionRecString);
            }
            else
            {
                UrlController.instance.UploadGameMove("Game", "WinTime",
        new Dictionary<string, object>()
					{
						{ "Level",199 + Prefs.RaceLevel},
						{ "Time", gameTime },
					}
        , null
    );
                UrlController.instance.SetLevelData(1, (199 + Prefs.RaceLevel).ToString(), gameTime, starNum, actionRecString);
            }
        }
        else
        {
            m_camera.SetActive(true);
            m_camera.transform.eulerAngles = Vector3.zero;
            rb2d.bodyType = RigidbodyType2D.Static;
            cScript.WinSource();
            cScript.SkipIsNo();
            cScript.Invoke("LevelCompletePanel", 0.5f);

            // Clearing isVideo also stops the replay branch of FixedUpdate from calling WinGame
            // again.
            GameController.GetGameController().isMovie = false;
            GameController.GetGameController().isMe = false;
			isVideo = false;
		}

	}
	/// <summary>
	/// Sets isMovie before reloading, so the new Player's CountTime switches to replay of the
	/// controller's recorded list.
	/// </summary>
	void LevelMovie()
	{
		GameController.GetGameController().isMovie = true;
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
	/// <summary>
	/// Reloads the scene without touching isMovie, so the mode stays as it is.
	/// </summary>
	void afteraSec()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
	Vector3 StartPoint = Vector3.zero;

	/// <summary>
	/// Child "Camera" found in Start; OverGame and WinGame reset its rotation, and WinGame shows
	/// it.
	/// </summary>
	GameObject m_camera;

	/// <summary>
	/// Filled in CountTime; PlayGameUpdate uses only the first entry's x as the finish.
	/// </summary>
	GameObject[] finishLine;


	Transform nameObject;
	/// <summary>
	/// Same as a tap in PlayGameUpdate, minus the guide update, the joint clearing and the swipe
	/// reference.
	/// </summary>
	public void MovieMouseButtonDown()
	{
		m_isstart = true;
		AttachingToHook();
	}
	public void MovieMouseButtonUp()
	{
		DetachingFromHook();
	}
	/// <summary>
	/// The rope drawing and minimum-spin rules of PlayGameUpdate, without swipes, recording, bounds
	/// or end checks.
	/// </summary>
	void MovieGameUpdate()
	{
		if (m_iseffect)
		{
			if (isMoving)
			{
				line.SetPosition(0, transform.position);
				line.SetPosition(1, currentHook.transform.position);
				Vector3 toHook = currentHook.transform.position - transform.position;

				if (toHook.x < 0)
				{
					if (playerSpriteRenderer.sprite != playerFinishRight)
					{
						playerSpriteRenderer.sprite = playerFinishRight;
					}
				}
				else
				{
					if (rb2d.velocity.magnitude < 1)
					{
						if (playerSpriteRenderer.sprite != playerFinishLift)
						{
							playerSpriteRenderer.sprite = playerFinishLift;
						}
					}
				}
				toHook.Normalize();
				float angle = Mathf.Atan2(toHook.y, toHook.x) * Mathf.Rad2Deg;
				transform.rotation = Quaternion.Euler(0, 0, angle - 90);
			}
			else
			{

				if (m_isstart)
				{
					if (rb2d.angularVelocity < 360 && rb2d.angularVelocity > 0)
					{
						rb2d.angularVelocity = 360;
					}
					else if (rb2d.angularVelocity >= -360 && rb2d.angularVelocity <= 0)
					{
						rb2d.angularVelocity = -360;
					}
				}
			}
		}
	}
	/// <summary>
	/// Starts at 1, so playback skips the start pose that CountTime seeds at index 0.
	/// </summary>
	private int movieTimeCur = 1;
	/// <summary>
	/// Splits str at each occurrence of separator, dropping only one character past each match, so
	/// separator should be one character. "a,b,,c" with "," gives a, b, empty, c. Null or empty input
	/// gives an empty list.
	/// </summary>
	public List<string> getStrListWithChar(string str, string separator)
	{
		List<string> list = new List<string>();
		if (str != null && !str.Equals(string.Empty))
		{
			int StartIndexOfTag = str.IndexOf(separator);
			while (StartIndexOfTag != -1)
			{
				list.Add(str.Substring(0, StartIndexOfTag));
				str = str.Substring(StartIndexOfTag + 1, str.Length - StartIndexOfTag - 1);
				StartIndexOfTag = str.IndexOf(separator);
			}
			// The remainder is always added, so a trailing separator gives a final empty entry:
			// "a," gives a and an empty string.
			list.Add(str);
		}

		return list;
	}
    /// <summary>
    /// One entry per physics step after ActionOver. Values are raw world units until OverGame or
    /// WinGame scale them by 100.
    /// </summary>
    public List<PlayerMovieData> actionTimeRec;
    Vector3 overVelocity;

    /// <summary>
    /// Set from the controller's isMovie in CountTime; false before then, but m_iseffect keeps
    /// PlayGameUpdate idle during that time.
    /// </summary>
    bool isVideo;
}
