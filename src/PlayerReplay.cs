/*
 * Replays a run downloaded from a server. Awake picks skin 1 or 2 at random and tints the trail.
 * Start spawns a copy of the effect prefab dressed in that skin and schedules ActionOver to hide
 * it and reveal the ball. It also requests level data through UrlController, using a shared
 * counter as the index. The download callback parses the frames and sets StartReplay, which alone
 * gates FixedUpdate. Frames may therefore apply while the ball is still at scale zero. Each step
 * applies one frame the same way as PlayerClone, and when frames run out the effect and the parent
 * are destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerReplay :MonoBehaviour {
	Sprite playerBallSprite;
	Sprite playerFinishLift;
	Sprite playerFinishRight;
	LineRenderer line;
	TrailRenderer trail;
	SpriteRenderer playerSpriteRenderer;
	Transform nameText;
	public GameObject m_bolleffect;	
	public PlayerMovieData[] actionTimeRec;	
	/// <summary>
	/// Shared by all instances; each Start pre-increments it, so the first replay requests index 1,
	/// the next 2, and so on.
	/// </summary>
	public static int replayIndex = 0;
	public bool StartReplay;
	Color[] trailColor = { 
		new Color(0.98039216f,0.16862746f,0.1764706f), 
		new Color(0.91764706f,0.49411765f,0.11764706f),
		new Color(0.96862745f,0.74509805f,0.039215688f),
		new Color(0.8666667f,0.2784314f,0.4392157f),
		new Color(0.21960784f,0.7372549f,0.6117647f)
		};
	int movieTimeCur = 1;//播放帧数	
	float angle ;
	bool m_isstart,m_iseffect;	
	int quitNum;
	float gameTime;
	void Awake()
	{
		// Range(0,2) returns 0 or 1, so only the first two trailColor entries are ever used.
		int curSkin = UnityEngine.Random.Range(0,2)+1;
		var atlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("play");
		playerBallSprite = atlas.GetSprite(string.Format("Ball{0}",curSkin));
		playerFinishLift = atlas.GetSprite(string.Format("character{0}01",curSkin));
		playerFinishRight = atlas.GetSprite(string.Format("character{0}03", curSkin));
		trail = GetComponent<TrailRenderer>();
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
		// Alpha is about 0.59, more opaque than the 100/255 used for PlayerClone ghosts.
		color.a = 150f/255f;
		playerSpriteRenderer.color = color;
		transform.localScale = Vector3.zero;
		// Replaces the prefab reference with a scene copy, which ActionOver then hides.
		m_bolleffect = Instantiate(m_bolleffect);
		m_bolleffect.transform.position = transform.position;
		m_bolleffect.transform.Find("man").GetComponent<SpriteRenderer>().sprite = playerFinishLift;
		m_bolleffect.transform.Find("ball").GetComponent<SpriteRenderer>().sprite = playerBallSprite;
		
		Invoke("ActionOver",0.5f);
		
		// Copied into a local so the callback keeps this instance's index even after later replays
		// increment the counter.
		int index = ++replayIndex;
		//获得播放的数据
		UrlController.instance.LoadLevelData(SceneManager.GetActiveScene().name,index,(string dataTxt)=>
		{
			// Labels the ghost with scene and index, e.g. scene "A" with index 3 shows "A_3".
			nameText.GetComponent<TextMesh>().text = ""+SceneManager.GetActiveScene().name+"_"+index;
			Debug.Log(dataTxt);//读取路径数据			
			PlayerMovieDataList data = UserData.GetManager().GetRecJsonFromUrl(dataTxt);
			// An empty download keeps the serialized frames, but StartReplay is still set.
			if(data.d.Length > 0){
				actionTimeRec = data.d;
			}			
			StartReplay = true;//开始回放
			Debug.Log(data.d.Length);
		});		
	}
	void ActionOver(){
		transform.localScale = Vector3.one*0.2f;
		m_bolleffect.SetActive(false);
		m_iseffect = true;
	}
	void FixedUpdate () {
		if(!StartReplay)return;
		// Playback ends once the index reaches the frame count; playback starts at frame 1 so
		// frame 0 serves only as a previous position.
		if(movieTimeCur >= actionTimeRec.Length){//移动到最后一个位置
			Destroy(m_bolleffect);
			Destroy(gameObject.transform.parent.gameObject);
			return;
		}			
		gameTime += Time.deltaTime;
		PlayerMovieData data = actionTimeRec[movieTimeCur];
		// Recorded values are multiplied by 100, e.g. 150 becomes 1.5.
		transform.parent.position = data.p/100;
		Vector3 hookPoint = data.c/100;
		transform.rotation = new Quaternion(data.a.x/100,data.a.y/100,data.a.z/100,data.a.w/100);
		//设置其他玩家
		
		if (hookPoint.x != 0 || hookPoint.y != 0){
			line.enabled=true;
			line.SetPosition(0,transform.position);
			line.SetPosition(1,hookPoint);
			// x decreasing selects playerFinishRight, x increasing selects playerFinishLift.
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
		movieTimeCur++;
	}
}
