/*
 * Holds the player's saved state (the pp* values, kept in PlayerPrefs), the platform and the boot
 * flag the scenes wait for, as one instance that survives level loads. The Photon session values
 * are photonVars' own, so a value set under either name reads the same under the other.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Keeps a single aa that survives scene loads and exposes it through instance, which finds one in
/// the scene or makes a new one. Awake discards any later duplicate, then loads every saved pp*
/// field from PlayerPrefs by reflection, detects the platform and sets bootsequence to 1 last. The
/// inventory is kept twice: as the ppinv1 to ppinv16 fields, which are what gets saved, and as the
/// ppinvs array, which load fills and save copies back. The Photon properties only forward to
/// photonVars.instance.
/// </summary>
public class aa : MonoBehaviour {
	public int bootsequence=0;
	public string platform="windows";
	public GUISkin customSkin;
	public int dSetSleepTimeout=SleepTimeout.SystemSetting;
	public bool billingSupported=false;
	public string gameLevel=string.Empty;
	public int selectedMap=0;
	public int selectedModel=0;

	public int ppzcoins=100;
	public int ppammo=100;
	public int ppfuel=100;
	public int ppzkills=0;
	public int pppkills=0;
	public string ppplayerName=string.Empty;
	public int ppsens=2;
	public int ppnoclip=0;
	public int ppgraphicsQuality=2;
	public int ppdrawdist=500;
	public int ppnoads=0;
	public int ppturd=0;
	public int ppoldturd=0;
	public int ppsessions=0;
	public int ppprizecounter=0;
	public int ppgopos=0;
	public int ppgophealth=0;
	public float ppgopx=0;
	public float ppgopy=0;
	public float ppgopz=0;
	public string ppHudAnimationStyle="none";
	public string ppinvHead=string.Empty;
	public string ppinvFace=string.Empty;
	public string ppinvTops=string.Empty;
	public string ppinvLegs=string.Empty;
	public string ppinvFeet=string.Empty;
	public string ppinvHand=string.Empty;
	public string ppinv1=string.Empty;
	public string ppinv2=string.Empty;
	public string ppinv3=string.Empty;
	public string ppinv4=string.Empty;
	public string ppinv5=string.Empty;
	public string ppinv6=string.Empty;
	public string ppinv7=string.Empty;
	public string ppinv8=string.Empty;
	public string ppinv9=string.Empty;
	public string ppinv10=string.Empty;
	public string ppinv11=string.Empty;
	public string ppinv12=string.Empty;
	public string ppinv13=string.Empty;
	public string ppinv14=string.Empty;
	public string ppinv15=string.Empty;
	public string ppinv16=string.Empty;
	/// <summary>
	/// Slot i mirrors field ppinv(i+1); edits to the array reach the fields and PlayerPrefs only
	/// when savePlayerPrefs runs.
	/// </summary>
	public string[] ppinvs=new string[16];

	// the item groups of the game's items (guns, melee weapons, clothing, food and meds)
	public static readonly string[] invItems={"hand-gun","hand-gunnew","hand-gunak47","hand-gunm24","hand-gunm24nskull","hand-gunm24electrovibe",
		"hand-gunm24sweetleaf","hand-guncarbine","hand-guncarbinemg","hand-gunautosniper","hand-hatchet","hand-pipe","hand-wrench",
		"hand-crowbar","hand-machete","hand-rollingpin","head-cap","head-helmet","face-mask","face-glasses","tops-jacket","tops-shirt",
		"legs-jeans","legs-shorts","feet-boots","feet-sneakers","foodmeds-beans","foodmeds-water","foodmeds-medkit"};

	// the saved values: every public pp* field but the ppinvs mirror, and ppoldturd, which is last session's ppturd
	private static FieldInfo[] ppFields;
	/// <summary>
	/// randString draws from these 62 characters.
	/// </summary>
	private const string chars="ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
	private static string[] gameNameWords={"Zombie Island","Dead Harbour","Last Camp","Night Shift","Outbreak","Safe House","Ghost Town","Bitten"};

	private static aa s_Instance = null;

	public static aa instance
	{
		get{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (aa)) as aa;
			}
			if (s_Instance == null)
			{
				GameObject go = new GameObject("aa");
				// AddComponent runs Awake at once, while s_Instance is still null, so the new
				// object keeps itself and loads the saved values.
				s_Instance = go.AddComponent(typeof (aa)) as aa;
				Debug.Log("Could not locate an aa object.  aa was Generated Automaticly.");
			}
			return s_Instance;
		}
	}

	public string gameName { get { return photonVars.instance.gameName; } set { photonVars.instance.gameName=value; } }
	public string gameVersion { get { return photonVars.instance.gameVersion; } set { photonVars.instance.gameVersion=value; } }
	public string gameMode { get { return photonVars.instance.gameMode; } set { photonVars.instance.gameMode=value; } }
	public string photonIntent { get { return photonVars.instance.photonIntent; } set { photonVars.instance.photonIntent=value; } }
	public string photonRoomName { get { return photonVars.instance.photonRoomName; } set { photonVars.instance.photonRoomName=value; } }

	void Awake () {
		// A second aa, such as one in a scene loaded later, removes its own object; returning here
		// keeps it from reloading prefs over the live values.
		if(s_Instance != null && s_Instance != this){
			Destroy(gameObject);
			return;
		}
		s_Instance=this;
		DontDestroyOnLoad(transform.gameObject);
		loadPlayerPrefs();
		switch(Application.platform){
		case RuntimePlatform.Android:
			platform="android";
			break;
		case RuntimePlatform.IPhonePlayer:
			platform="ios";
			break;
		default:
			platform="windows";
			break;
		}
		print("aa.Awake platform=" + platform + " sessions=" + ppsessions + " zcoins=" + ppzcoins);
		// Set only after loading and platform detection, so anything waiting on bootsequence sees
		// filled values.
		bootsequence=1;
	}

	private static FieldInfo[] savedFields(){
		// The list is built once and cached; each saved value's PlayerPrefs key is its field name,
		// e.g. "ppzcoins".
		if(ppFields==null){
			List<FieldInfo> fields=new List<FieldInfo>();
			foreach(FieldInfo f in typeof(aa).GetFields(BindingFlags.Public | BindingFlags.Instance)){
				if(f.Name.StartsWith("pp") && f.Name!="ppinvs" && f.Name!="ppoldturd"){
					fields.Add(f);
				}
			}
			ppFields=fields.ToArray();
		}
		return ppFields;
	}

	private void loadPlayerPrefs(){
		foreach(FieldInfo f in savedFields()){
			// A missing key leaves the field's initial value, so on a first run ppzcoins stays
			// 100.
			if(!PlayerPrefs.HasKey(f.Name)){
				continue;
			}
			if(f.FieldType==typeof(int)){
				f.SetValue(this, PlayerPrefs.GetInt(f.Name));
			} else if(f.FieldType==typeof(float)){
				f.SetValue(this, PlayerPrefs.GetFloat(f.Name));
			} else {
				f.SetValue(this, PlayerPrefs.GetString(f.Name));
			}
		}
		// Taken after loading, so it holds the saved ppturd until ppturd changes this session.
		ppoldturd=ppturd;
		// This separate key forces ppnoads to 1 even when the saved ppnoads is 0.
		if(PlayerPrefs.GetInt("noads_bought")==1){
			ppnoads=1;
		}
		// Out-of-range saved values are pulled back, e.g. 5 becomes 3 and 0 becomes 1.
		ppsens=Mathf.Clamp(ppsens,1,3);
		ppgraphicsQuality=Mathf.Clamp(ppgraphicsQuality,1,3);
		for(int i=0;i<16;i++){
			// Copies ppinv1..ppinv16 into indexes 0..15.
			ppinvs[i]=(string)typeof(aa).GetField("ppinv" + (i+1)).GetValue(this);
		}
	}

	public void savePlayerPrefs(){
		for(int i=0;i<16;i++){
			// The array is copied into the fields first, because only the fields are in
			// savedFields; null slots become empty strings.
			typeof(aa).GetField("ppinv" + (i+1)).SetValue(this, ppinvs[i] ?? string.Empty);
		}
		foreach(FieldInfo f in savedFields()){
			object v=f.GetValue(this);
			if(v is int){
				PlayerPrefs.SetInt(f.Name,(int)v);
			} else if(v is float){
				PlayerPrefs.SetFloat(f.Name,(float)v);
			} else {
				PlayerPrefs.SetString(f.Name,(string)v ?? string.Empty);
			}
		}
		// Writes the prefs out now rather than waiting for the application to quit.
		PlayerPrefs.Save();
	}

	// sends the player's kills to the leaderboards
	public void savekills(){
		StartCoroutine(sendkills());
	}

	private IEnumerator<object> sendkills(){
		// The trimmed name is URL-escaped and the kill counts are sent as plain integers; a failed
		// request is only logged.
		WWW www=new WWW("http://www.islandapi.example/setuserdata.php?name=" + Uri.EscapeDataString(ppplayerName.Trim()) + "&zkills=" + ppzkills + "&pkills=" + pppkills);
		yield return www;
		if(www.error!=null){
			print("aa.savekills failed: " + www.error);
		}
	}

	public string randString(int length){
		char[] s=new char[length];
		for(int i=0;i<length;i++){
			// The integer Random.Range excludes its upper bound, so the index runs 0 to 61.
			s[i]=chars[UnityEngine.Random.Range(0,chars.Length)];
		}
		return new string(s);
	}

	public void setQuality(int q){
		ppgraphicsQuality=q;
		// Every quality change is saved immediately, along with all other pp values.
		savePlayerPrefs();
	}

	public string getRandomGameName(){
		// The number runs 1 to 99, e.g. "Outbreak 42".
		return gameNameWords[UnityEngine.Random.Range(0,gameNameWords.Length)] + " " + UnityEngine.Random.Range(1,100);
	}

	public string getRandomInvItem(){
		return invItems[UnityEngine.Random.Range(0,invItems.Length)];
	}

	// on death the carried items are lost
	public void resetItems(){
		for(int i=0;i<16;i++){
			// The cleared slots and equipment stay unsaved until savePlayerPrefs runs.
			ppinvs[i]=string.Empty;
		}
		ppinvHead=string.Empty;
		ppinvFace=string.Empty;
		ppinvTops=string.Empty;
		ppinvLegs=string.Empty;
		ppinvFeet=string.Empty;
		ppinvHand=string.Empty;
	}

	public string adjustName(string itemName){
		// Strips "(Clone)" and appends a colon and four random characters, e.g. "pipe(Clone)"
		// becomes "pipe:" plus four characters.
		return itemName.Replace("(Clone)",string.Empty) + ":" + randString(4);
	}

	// no analytics service is named: the screen is logged
	public void gaScreen(string screenName){
		print("screen: " + screenName);
	}
}
