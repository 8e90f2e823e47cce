/*
 * Plays back a locally recorded run as a ghost racer. Awake picks a random skin that differs from
 * the player's current skin and tints the trail to match. Start loads the recorded frames from a
 * JSON record named after the active scene and this object's number. ActionOver, invoked half a
 * second later, turns playback on. Each FixedUpdate then applies one frame (position, rotation and
 * hook point, all stored multiplied by 100), draws the rope and reports progress to CanvasScript.
 * When the frames run out it calls RaceEnd and destroys the parent object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

 public class PlayerClone :MonoBehaviour,PlayData {
	Sprite playerBallSprite;
	Sprite playerFinishLift;
	Sprite playerFinishRight;
	LineRenderer line;
	TrailRenderer trail;
	SpriteRenderer playerSpriteRenderer;
	Transform nameText;
	CanvasScript cScript;
	public GameObject m_bolleffect;	
	/// <summary>
	/// Replaced in Start only when the loaded record exists and has at least one frame; otherwise
	/// the serialized value stays.
	/// </summary>
	public PlayerMovieData[] actionTimeRec;	
	/// <summary>
	/// Picks the record file: for a scene named A and number 2, Start loads "A-2.json".
	/// </summary>
	public int number = 1;
	private int curSkin = 1;//角色编号
	/// <summary>
	/// Indexed by skin number minus one, so skin 1 uses the first entry; Awake edits one entry's
	/// alpha in place.
	/// </summary>
	Color[] trailColor = { 
		new Color(0.98039216f,0.16862746f,0.1764706f), 
		new Color(0.91764706f,0.49411765f,0.11764706f),
		new Color(0.96862745f,0.74509805f,0.039215688f),
		new Color(0.8666667f,0.2784314f,0.4392157f),
		new Color(0.21960784f,0.7372549f,0.6117647f),
		new Color(0.2784314f, 0.22352941f, 0.42745098f),
		new Color(0.68235296f, 0.15686275f, 0.18431373f),
		new Color(0.09019608f, 0.42745098f, 0.75686276f),
		new Color(0.5764706f, 0.827451f, 0.11764706f)
		};
	public int GetCurSkin(){
		return curSkin;
	}
	/// <summary>
	/// Starts at 1 so that movieTimeCur-1 is always a valid previous frame for the direction test.
	/// </summary>
	int movieTimeCur = 1;//播放帧数	
	float angle ;
	bool m_iseffect;	
	float gameTime;
	public bool GetIsPlay(){
		return false;
	}
	void Awake()
	{
		// Range with int bounds excludes the maximum, so this yields 1..SkinNumber. A clash with
		// the player's skin shifts to a neighbour: 1 becomes 2, 5 becomes 4.
		curSkin = UnityEngine.Random.Range(0,Prefs.SkinNumber)+1;
		if(curSkin == Prefs.CurSkin){
			if(curSkin == 1){
				curSkin = 2;
			}else{
				curSkin--;	
			}
		}
		var atlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("play");
		playerBallSprite = atlas.GetSprite(string.Format("Ball{0}",curSkin));
		playerFinishLift = atlas.GetSprite(string.Format("character{0}01",curSkin));
		playerFinishRight = atlas.GetSprite(string.Format("character{0}03", curSkin));
		trail = GetComponent<TrailRenderer>();
		// Color is a struct, so each assignment copies the entry with its current alpha: the trail
		// fades from 0.5 at the head to 0 at the tail.
		trailColor[curSkin-1].a = 0.5f;
		trail.startColor = trailColor[curSkin-1];
		trailColor[curSkin-1].a = 0;
		trail.endColor = trailColor[curSkin-1];
		nameText = transform.parent.Find("name");
	}
	void Start () {
		line = GetComponent<LineRenderer>();
		playerSpriteRenderer = GetComponent<SpriteRenderer>();
		playerSpriteRenderer.sprite = playerBallSprite;
		Color color = Color.white;
		color.a = 100f/255f;
		playerSpriteRenderer.color = color;
		// Hidden at scale zero until ActionOver shows it half a second later.
		transform.localScale = Vector3.zero;
		
		Invoke("ActionOver",0.5f);
		var path = string.Format("{0}-{1}.json",SceneManager.GetActiveScene().name,number);
		
		PlayerMovieDataList data = UserData.GetManager().GetRecJson(path);
		if(data != null){
			if(data.d.Length > 0){
				actionTimeRec = data.d;
			}
		}
		cScript = FindObjectOfType<CanvasScript>();
	}
	void ActionOver(){
		transform.localScale = Vector3.one*0.2f;
		m_iseffect = true;
	}
	void FixedUpdate () {
		if(!m_iseffect)return;
		// Frame count reached: report the finish, then remove the whole ghost, parent included.
		if(movieTimeCur >= actionTimeRec.Length){//移动到最后一个位置
			cScript.RaceEnd(this);
			Destroy(gameObject.transform.parent.gameObject);
			return;
		}	
		cScript.ProgressUpdate(transform);
		gameTime += Time.deltaTime;
		PlayerMovieData data = actionTimeRec[movieTimeCur];
		// Stored values are scaled by 100, e.g. p = (250, -50, 0) places the parent at (2.5, -0.5,
		// 0).
		transform.parent.position = data.p/100;
		Vector3 hookPoint = data.c/100;
		transform.rotation = new Quaternion(data.a.x/100,data.a.y/100,data.a.z/100,data.a.w/100);
		//设置其他玩家
		if (hookPoint.x != 0 || hookPoint.y != 0){
			line.enabled=true;
			line.SetPosition(0,transform.position);
			line.SetPosition(1,hookPoint);
			// Moving left against the previous frame shows playerFinishRight, moving right shows
			// playerFinishLift; equal x keeps the current sprite.
			if(actionTimeRec[movieTimeCur].p.x<actionTimeRec[movieTimeCur-1].p.x && playerSpriteRenderer.sprite!=playerFinishRight){
				playerSpriteRenderer.sprite = playerFinishRight;
			}else if(actionTimeRec[movieTimeCur].p.x>actionTimeRec[movieTimeCur-1].p.x && playerSpriteRenderer.sprite!=playerFinishLift){
				playerSpriteRenderer.sprite=playerFinishLift;
			}
		}else{
			line.enabled=false;
			if(playerSpriteRenderer.sprite!=playerBallSprite){
				playerSpriteRenderer.sprite=playerBallSprite;
			}
		}
		movieTimeCur ++;
	}
}
