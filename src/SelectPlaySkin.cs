/*
 * Runs the skin and background selection screen. Start spawns a preview camera, then fills three
 * scroll pages from Prefs lock tables: coin-unlocked character skins, video-unlocked skins and
 * coin-unlocked backgrounds. Each cell is named by its key and styled as selected, owned (lock
 * value 1) or locked, and each page ends with a disabled placeholder cell. A lock condition
 * divided by 10000 gives its category, and for coin items the remainder after 40000 gives the
 * price: 40500 means coins, 500 gold. SelectSkin and SelectBGSkin move the highlight, refresh the
 * previews and store owned choices. Locked choices start an unlock that passes the key to
 * UnlockSkin or UnlockBGSkin through pendingSkin.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class SelectPlaySkin : MonoBehaviour
{
	/// <summary>
	/// Called by Return just before the screen and its camera are destroyed.
	/// </summary>
	public System.Action actionClick;
	Text lockText;
	/// <summary>
	/// Each page builder reassigns grid and clone, so after Start they point at the background
	/// page.
	/// </summary>
	GameObject grid;
	GameObject clone;
	UnityEngine.U2D.SpriteAtlas spriteAtlas;
	/// <summary>
	/// Last selected character cell and its key; UnlockSkin restyles this cell, so it must stay the
	/// one being unlocked.
	/// </summary>
	GameObject oldSelectClone;
	GameObject glow;
	GameObject playCamera;
	GameObject oldSelectBGClone;
	int oldBGSelect;
	GameObject character;
	int oldSelect;
	/// <summary>
	/// Key handed to the unlock methods; it is overwritten before every unlock attempt.
	/// </summary>
	int pendingSkin = 6;//首次绝对不会广告解锁
	void Start() {
		transform.GetComponent<Canvas>().worldCamera = Camera.main;
		lockText = transform.Find("tiaojian").GetComponent<Text>();		
		playCamera = Instantiate(Resources.Load<GameObject>("Prefab/PlayCamera"));
		playCamera.transform.localScale = Vector3.one;
		playCamera.transform.position = new Vector3(0,1,-10);
		glow = playCamera.transform.Find("genghuan").gameObject;
		
		spriteAtlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>("palySelet");
		// BGUnLock runs last, so when the current background has a cell its lock text replaces the
		// character text set earlier.
		CoinUnLock();
		VideoUnLock();
		BGUnLock();
		// A current skin in category 3 is on the video page, so the scroll view opens on page 1.
		if(Prefs.SkinLockCondition[Prefs.CurSkin]/10000 == 3){
			transform.Find("SnapScrollRect").GetComponent<SnapScrollRect>().SetPages(1);
		}
	}
	void CoinUnLock(){
		grid = transform.Find("SnapScrollRect/0/grid").gameObject;
		clone = transform.Find("SnapScrollRect/0/clone").gameObject;
		var skinLock = Prefs.GetSkinLock();
		foreach(var item in skinLock){
			// Keeps only category 4; e.g. 40300 / 10000 = 4.
			if(Prefs.SkinLockCondition[item.Key]/10000 != 4)continue;
			var obj = Instantiate(clone);
			obj.transform.SetParent(grid.transform);
			obj.SetActive(true);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			// The key becomes the cell name, which SelectSkin later turns back into a key with
			// int.Parse.
			obj.name = item.Key + "";
			obj.transform.Find("icon").gameObject.SetActive(true);
			obj.transform.Find("icon").GetComponent<Image>().sprite = spriteAtlas.GetSprite("playicon"+item.Key);
			
			if(item.Key == Prefs.CurSkin){
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameSelect");
				obj.transform.Find("select").gameObject.SetActive(true);
				lockText.text = Prefs.SkinLockText[item.Key];
				SelectPlayShow(item.Key);
				oldSelectClone = obj;
				oldSelect = item.Key;
			}else if(item.Value == 1){
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frame");
				obj.transform.Find("unSelect").gameObject.SetActive(true);
			}else{
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameNo");
				obj.transform.Find("unLock").gameObject.SetActive(true);
				//解锁  金币
				if(Prefs.SkinLockCondition[item.Key]/10000 == 4){
					obj.transform.Find("unLock/level").gameObject.SetActive(true);
					// Price text is the condition minus 40000, e.g. 40250 shows 250.
					obj.transform.Find("unLock/level").GetComponent<Text>().text = (Prefs.SkinLockCondition[item.Key]%40000)+"";
				}else if(Prefs.SkinLockCondition[item.Key]/10000 == 2){//邀请
					obj.transform.Find("unLock/ts").gameObject.SetActive(true);
				}
			}
		}
		// Trailing placeholder cell: shows its "no" child and has its button disabled so it cannot
		// be picked.
		GameObject clone1 = Instantiate(clone);
		clone1.transform.SetParent(grid.transform);
		clone1.SetActive(true);
		clone1.transform.localScale = Vector3.one;
		clone1.transform.localPosition = Vector3.zero;
		clone1.transform.Find("no").gameObject.SetActive(true);
		clone1.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameNo");		
		clone1.GetComponent<Button>().enabled = false;
	}
	void VideoUnLock(){
		grid = transform.Find("SnapScrollRect/1/grid").gameObject;
		clone = transform.Find("SnapScrollRect/1/clone").gameObject;
		var skinLock = Prefs.GetSkinLock();
		foreach(var item in skinLock){
			// Keeps only category 3, the video-unlock skins.
			if(Prefs.SkinLockCondition[item.Key]/10000 != 3)continue;
			var obj = Instantiate(clone);
			obj.transform.SetParent(grid.transform);
			obj.SetActive(true);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.name = item.Key + "";
			obj.transform.Find("icon").gameObject.SetActive(true);
			obj.transform.Find("icon").GetComponent<Image>().sprite = spriteAtlas.GetSprite("playicon"+item.Key);
			
			if(item.Key == Prefs.CurSkin){
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameSelect");
				obj.transform.Find("select").gameObject.SetActive(true);
				lockText.text = Prefs.SkinLockText[item.Key];
				SelectPlayShow(item.Key);
				oldSelectClone = obj;
				oldSelect = item.Key;
			}else if(item.Value == 1){
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frame");
				obj.transform.Find("unSelect").gameObject.SetActive(true);
			}else{
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameNo");
				obj.transform.Find("unLock").gameObject.SetActive(true);
				
				obj.transform.Find("unLock/ts").gameObject.SetActive(true);
			}
		}
		GameObject clone1 = Instantiate(clone);
		clone1.transform.SetParent(grid.transform);
		clone1.SetActive(true);
		clone1.transform.localScale = Vector3.one;
		clone1.transform.localPosition = Vector3.zero;
		clone1.transform.Find("no").gameObject.SetActive(true);
		clone1.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameNo");		
		clone1.GetComponent<Button>().enabled = false;
	}
	void BGUnLock(){
		grid = transform.Find("SnapScrollRect/2/grid").gameObject;
		clone = transform.Find("SnapScrollRect/2/clone").gameObject;
		var skinLock = Prefs.GetBGSkinLock();
		foreach(var item in skinLock){
			// Backgrounds use their own lock and condition tables; only coin-category entries get
			// cells.
			if(Prefs.BGSkinLockCondition[item.Key]/10000 != 4)continue;
			var obj = Instantiate(clone);
			obj.transform.SetParent(grid.transform);
			obj.SetActive(true);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.name = item.Key + "";
			obj.transform.Find("icon").gameObject.SetActive(true);
			obj.transform.Find("icon").GetComponent<Image>().sprite = spriteAtlas.GetSprite("bgicon"+item.Key);
			
			if(item.Key == Prefs.CurBGSkin){
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameSelect");
				obj.transform.Find("select").gameObject.SetActive(true);
				lockText.text = Prefs.SkinBGLockText[item.Key];
				SelectBGSkinShow(item.Key);
				oldSelectBGClone = obj;
				oldBGSelect = item.Key;
			}else if(item.Value == 1){
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frame");
				obj.transform.Find("unSelect").gameObject.SetActive(true);
			}else{
				obj.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameNo");
				obj.transform.Find("unLock").gameObject.SetActive(true);
				//解锁  金币				
				obj.transform.Find("unLock/ts").gameObject.SetActive(true);
                // Shows the background's gold price on the ts label.
                obj.transform.Find("unLock/ts").GetComponent<Text>().text = (Prefs.BGSkinLockCondition[item.Key]%40000)+"";
			}
		}
		GameObject clone1 = Instantiate(clone);
		clone1.transform.SetParent(grid.transform);
		clone1.SetActive(true);
		clone1.transform.localScale = Vector3.one;
		clone1.transform.localPosition = Vector3.zero;
		clone1.transform.Find("no").gameObject.SetActive(true);
		clone1.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameNo");		
		clone1.GetComponent<Button>().enabled = false;
	}
	/// <summary>
	/// 选择皮肤
	/// </summary>
	/// <param name="_object"></param>
	public void SelectSkin(GameObject _object){
		var type = int.Parse(_object.name);
		var skinLock = Prefs.GetSkinLock();
		// The previous cell's frame follows its lock state; only owned cells swap the select and
		// unSelect markers, since locked cells show unLock instead.
		if(oldSelectClone != null)oldSelectClone.GetComponent<Image>().sprite = spriteAtlas.GetSprite(skinLock[oldSelect] == 1 ? "frame" : "frameNo");
		if(oldSelectClone != null && skinLock[oldSelect] == 1){//原来解锁的显示 瑞开
			oldSelectClone.transform.Find("select").gameObject.SetActive(false);
			oldSelectClone.transform.Find("unSelect").gameObject.SetActive(true);
		}
		//显示现在的
		_object.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameSelect");
		if(skinLock[type] == 1){			
			_object.transform.Find("select").gameObject.SetActive(true);
			_object.transform.Find("unSelect").gameObject.SetActive(false);
		}
		oldSelectClone = _object;
		oldSelect = type;
		// May start an unlock for a locked skin, which restyles oldSelectClone; so oldSelectClone
		// is set to this cell first.
		SelectPlayShow(type);
		lockText.text = Prefs.SkinLockText[type];
		// Reads the lock table fetched before SelectPlayShow, so a skin just unlocked there is not
		// seen here; UnlockSkin sets CurSkin itself.
		if(skinLock[type] == 1){
			Prefs.CurSkin = type ;
		}
	}
	/// <summary>
	/// 选择场景
	/// </summary>
	/// <param name="_object"></param>
	public void SelectBGSkin(GameObject _object){
		var type = int.Parse(_object.name);
		var skinLock = Prefs.GetBGSkinLock();
		// Relies on BGUnLock having found the current background cell, since there is no null
		// check here.
		oldSelectBGClone.GetComponent<Image>().sprite = spriteAtlas.GetSprite(skinLock[oldBGSelect] == 1 ? "frame" : "frameNo");
		if(skinLock[oldBGSelect] == 1){//原来解锁的显示 瑞开
			oldSelectBGClone.transform.Find("select").gameObject.SetActive(false);
			oldSelectBGClone.transform.Find("unSelect").gameObject.SetActive(true);
		}
		//显示现在的
		_object.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameSelect");
		if(skinLock[type] == 1){			
			_object.transform.Find("select").gameObject.SetActive(true);
			_object.transform.Find("unSelect").gameObject.SetActive(false);
		}
		oldSelectBGClone = _object;
		oldBGSelect = type;
		SelectBGSkinShow(type);
		
		// Tapping a locked coin background tries to buy it at once. On success UnlockBGSkin
		// marks it owned and current.
		if(skinLock[type] == 0 &&Prefs.BGSkinLockCondition[type]/10000 == 4){
			// DebitGold reports success; e.g. condition 40800 charges 800 gold.
			if(CurrencyController.DebitGold(Prefs.BGSkinLockCondition[type]%40000)){
				pendingSkin = type;
				UnlockBGSkin();//成功
				UrlController.instance.UploadGameMove("Menu","LockSkinGold",new Dictionary<string, object>{{"Skin",type}},null);
			}else{
				Toast.instance.ShowMessage("lack of coins!",1.5f);
			}
		}
		lockText.text = Prefs.SkinBGLockText[type];
		// skinLock was read before the purchase, so a background just bought reads 0 here;
		// UnlockBGSkin has already set CurBGSkin.
		if(skinLock[type] == 1){
			Prefs.CurBGSkin = type ;
		}
	}
	void SelectPlayShow(int type){
		// Keeps a single preview character under the camera.
		if(character != null)Destroy(character);
		string path = string.Format("play/character{0}01",type);
		var prefab = Resources.Load<GameObject>(path);
		character = Instantiate(prefab);
		character.transform.SetParent(playCamera.transform);
		character.SetActive(true);
		character.transform.localScale = Vector3.one;
		character.transform.localPosition = new Vector3(0.53f,4.6f,15);
		//显示光
		var glowObj = Instantiate(glow);
		glowObj.SetActive(true);
		glowObj.transform.SetParent(glow.transform.parent);
		glowObj.transform.localPosition = glow.transform.localPosition;
		glowObj.transform.localScale = glow.transform.localScale;
		Destroy(glowObj,2);
		//解锁 token  视频
		if(Prefs.GetSkinLock()[type] == 0 &&Prefs.SkinLockCondition[type]/10000 == 3){
			pendingSkin = type;
			System.Action action = UnlockSkin;
			EventManger.fireOut("VideoAdShowUnlock", action);
			UrlController.instance.UploadGameMove("Menu","LockSkinVideo",new Dictionary<string, object>{{"Skin",path}},null);
		}else if(Prefs.GetSkinLock()[type] == 0 &&Prefs.SkinLockCondition[type]/10000 == 4){
			// Coin skins are charged at once, and UnlockSkin runs only if the debit succeeds.
			if(CurrencyController.DebitGold(Prefs.SkinLockCondition[type]%40000)){
				pendingSkin = type;
				UnlockSkin();//成功
				UrlController.instance.UploadGameMove("Menu","LockSkinGold",new Dictionary<string, object>{{"Skin",path}},null);
			}else{
				Toast.instance.ShowMessage("lack of coins!",1.5f);
			}
		}
		
	}
	/// <summary>
	/// Marks pendingSkin unlocked and current, and styles oldSelectClone, which must still be
	/// that skin's cell.
	/// </summary>
	void UnlockSkin(){
		Prefs.SetSkinLock(pendingSkin);
		Prefs.CurSkin = pendingSkin;
		oldSelectClone.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameSelect");
		oldSelectClone.transform.Find("select").gameObject.SetActive(true);
		oldSelectClone.transform.Find("unLock").gameObject.SetActive(false);
	}
	void UnlockBGSkin(){
		Prefs.SetBGSkinLock(pendingSkin);
		Prefs.CurBGSkin = pendingSkin;
		oldSelectBGClone.GetComponent<Image>().sprite = spriteAtlas.GetSprite("frameSelect");
		oldSelectBGClone.transform.Find("select").gameObject.SetActive(true);
		oldSelectBGClone.transform.Find("unLock").gameObject.SetActive(false);
	}
	void SelectBGSkinShow(int type){
		// Loads three layers for the background, e.g. type 2 loads Bg/bg2_0_1, Bg/bg2_0_2 and
		// Bg/bg2_0_3.
		transform.Find("bg/bg1").GetComponent<Image>().sprite = Resources.Load<Sprite>(string.Format("Bg/bg{0}_{1}_{2}", type,0,1));
		transform.Find("bg/bg2").GetComponent<Image>().sprite = Resources.Load<Sprite>(string.Format("Bg/bg{0}_{1}_{2}", type,0,2));
		transform.Find("bg/bg3").GetComponent<Image>().sprite = Resources.Load<Sprite>(string.Format("Bg/bg{0}_{1}_{2}", type,0,3));
	}
	void SetGuang(){
		glow.SetActive(false);
	}
	/// <summary>
	/// Fires the close callback first, then tears down the preview camera and this screen.
	/// </summary>
	public void Return(){
		if(actionClick != null)
			actionClick();
		Destroy(playCamera);
		Destroy(gameObject);
	}
}
