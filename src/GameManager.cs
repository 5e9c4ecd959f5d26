/*
 * Keeps a single shared store of player progress and look choices, loaded once from PlayerPrefs
 * when Instance is first read. Level progress setters write to PlayerPrefs at once. Role look
 * slots and stage slots change only in memory until SaveRoleData or SaveStageData writes them. The
 * Role property decides which of the two role dictionaries the Role* properties and the makeup
 * reset and save use. It also paces a rotating set of sidebar sounds and can flatten a transform
 * and its direct children into one PNG under persistentDataPath.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

public class GameManager {
    /// <summary>
    /// SHOP and NONE take the explicit values 20 and 100, so they sit apart from the levels, which
    /// count up from 0.
    /// </summary>
    public enum LEVEL_TYPE
    {
        LEVEL_1,
        LEVEL_2,
        LEVEL_3,
        LEVEL_4,
        LEVEL_5,
        LEVEL_6,
        LEVEL_7,
		SHOP = 20,
		NONE = 100
    }

	public enum RoleType{
		Ballet,
		Hiphop
	}

	public bool _showRateUsOnMap = false;

	public bool _firstInMap = true;

	// role data 
	public enum ROLE_DATA{
		PASSED_LEVEL,
		HAIR,
		EYESHADOW,
		EYEBROW,
		EYELASH,
		BLUSHER,
		LIP,
		TOP,
		BOTTOM,
		HEADWEAR,
		SHOE,
		BRACELET
	}
	/// <summary>
	/// Filled with role name then slot name, for example Ballet and HAIR give
	/// "KEY_Ballet_DATA_HAIR".
	/// </summary>
	string _prefsRoleDataKeyFormat = "KEY_{0}_DATA_{1}";
	/// <summary>
	/// Both role dictionaries get one entry for every ROLE_DATA value in InitRoleDicInfo, so
	/// indexer lookups on them find the key.
	/// </summary>
	Dictionary<ROLE_DATA,int> _dicDataBallet = new Dictionary<ROLE_DATA, int>();
	Dictionary<ROLE_DATA,int> _dicDataHiphop = new Dictionary<ROLE_DATA, int>();

	// stage data
	public enum STAGE_DATA {
		BACKDROP,
		MUSIC,
		SOUNDBOX,
		FLOOR,
		LIGHTING
	}
	/// <summary>
	/// Filled with the slot name, for example MUSIC gives "KEY_STAGE_DATA_MUSIC"; the stage slots
	/// have no role part, so both roles share them.
	/// </summary>
	string _prefsStageDataKeyFormat = "KEY_STAGE_DATA_{0}";
	Dictionary<STAGE_DATA,int> _dicStageData = new Dictionary<STAGE_DATA, int>();

    /// <summary>
    /// Each of these keys is written and flushed by its property setter, and read back in Init.
    /// </summary>
    public const string KEY_UNLOCK_LEVEL_INDEX = "GAME_MAP_LEVEL_UNLOCK_INDEX";
    public const string KEY_CURRENT_LEVEL_INDEX = "GAME_MAP_CURRENT_LEVEL_INDEX";
    public const string KEY_PASS_LEVEL_INDEX = "GAME_MAP_PASS_LEVEL_INDEX";
    public const string KEY_MAP_PLAYER_INDEX = "GAME_MAP_PLAYER_INDEX";
    public const string KEY_LEVEL_4_MATCH_TIMES = "GAME_LEVEL4_MATCH_TIMES";

	public static string URL_PRIVACYPOLICY = "https://www.studio.example/privacy-policy";
	public static bool DebugMute = false;
    public static bool AllLevelPass = false;
    public static bool NoAdsLock = false;

    [Header("iOS iap key")]
    public string KEY_FULL_IOS = "YOUR_IOS_PRODUCT_ID_FULL";
    public string KEY_NOADS_IOS = "YOUR_IOS_PRODUCT_ID_NOADS";
    public string KEY_LEVELS_IOS = "YOUR_IOS_PRODUCT_ID_LEVELS";
    public string KEY_CHARACTERS_IOS = "";
    public string KEY_DECORATIONS_IOS = "YOUR_IOS_PRODUCT_ID_DECORATIONS";

    [Header("android iap key")]
    public string KEY_FULL_ANDROID = "YOUR_ANDROID_PRODUCT_ID_FULL";
    public string KEY_NOADS_ANDROID = "YOUR_ANDROID_PRODUCT_ID_NOADS";
    public string KEY_LEVELS_ANDROID = "YOUR_ANDROID_PRODUCT_ID_LEVELS";
    public string KEY_CHARACTERS_ANDROID = "";
    public string KEY_DECORATIONS_ANDROID = "YOUR_ANDROID_PRODUCT_ID_DECORATIONS";

    [Header("facebook url")]
    public string URL_FACEBOOK = "https://www.facebook.com/pages/Example-Studio/0000000000000000";

	/// <summary>
	/// Prefixes the given name, for example "Map" becomes "tabtablestyle_Map".
	/// </summary>
	public static string ScreenName(string name){
		return string.Format ("tabtablestyle_{0}", name);
	}

    public string KEY_FULL
    {
        // Only the iOS player gets the iOS id; every other platform, the editor included, gets the
        // Android id. The other product keys below choose the same way.
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? KEY_FULL_IOS : KEY_FULL_ANDROID; }
    }
    public string KEY_NOADS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? KEY_NOADS_IOS : KEY_NOADS_ANDROID; }
    }
    public string KEY_LEVELS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? KEY_LEVELS_IOS : KEY_LEVELS_ANDROID; }
    }
    public string KEY_CHARACTERS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? KEY_CHARACTERS_IOS : KEY_CHARACTERS_ANDROID; }
    }
    public string KEY_DECORATIONS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? KEY_DECORATIONS_IOS : KEY_DECORATIONS_ANDROID; }
    }

    static GameManager _instance = null;
    public static GameManager Instance
    {
        get
        {
            // Built on first access, and Init loads all saved values then; every later read
            // returns the same object.
            if (_instance == null)
            {
                _instance = new GameManager();
                _instance.Init();
            }
            return _instance;
        }
    }

	LockManager.SCENE_TYPE _lastSceneType;
	/// <summary>
	/// Held in memory only and set back to NONE by Init and Reset.
	/// </summary>
	public LockManager.SCENE_TYPE LastSceneType{
		get{ return _lastSceneType; }
		set{
			_lastSceneType = value;
		}
	}

    void Init()
    {
		// Role is not saved, so each launch starts on Ballet.
		Role = RoleType.Ballet;

        _unlockLevelIndex = PlayerPrefs.GetInt(KEY_UNLOCK_LEVEL_INDEX, 0);
        // The current level falls back to 1 when nothing is stored, while the other counters fall
        // back to 0.
        _currentLevelIndex = PlayerPrefs.GetInt(KEY_CURRENT_LEVEL_INDEX, 1);
        _passLevelIndex = PlayerPrefs.GetInt(KEY_PASS_LEVEL_INDEX, 0);
        _mapPlayerIndex = PlayerPrefs.GetInt(KEY_MAP_PLAYER_INDEX, 0);
        _level4MatchTimes = PlayerPrefs.GetInt(KEY_LEVEL_4_MATCH_TIMES, 0);
		
		// Both dictionaries are filled here, before any Role* or Stage* property can read them.
		InitRoleDicInfo ();
		InitDicStageData ();

		_showRateUsOnMap = false;
        _lastSceneType = LockManager.SCENE_TYPE.NONE;
    }

	void InitRoleDicInfo(){
		_dicDataBallet.Clear ();
		// HAIR falls back to 100 and every other slot to 0 when no value is stored; a stored value
		// wins over either.
		foreach (ROLE_DATA data in System.Enum.GetValues(typeof(ROLE_DATA))) {
			int val = 0;
			if (data == ROLE_DATA.HAIR) {
				val = 100;
			}
			string keyValue = string.Format (_prefsRoleDataKeyFormat, RoleType.Ballet.ToString (), data.ToString ());
			val = PlayerPrefs.GetInt (keyValue, val);
			_dicDataBallet.Add (data, val);
		}
		_dicDataHiphop.Clear ();
		foreach (ROLE_DATA data in System.Enum.GetValues(typeof(ROLE_DATA))) {
			int val = 0;
			if (data == ROLE_DATA.HAIR) {
				val = 100;
			}
			string keyValue = string.Format (_prefsRoleDataKeyFormat, RoleType.Hiphop.ToString (), data.ToString ());
			val = PlayerPrefs.GetInt (keyValue, val);
			_dicDataHiphop.Add (data, val);
		}
	}

	/// <summary>
	/// Ballet reads the ballet dictionary and any other role reads the hiphop one.
	/// </summary>
	public int GetDataValue(RoleType roleType,ROLE_DATA roleData){
		Dictionary<ROLE_DATA,int> dic = roleType == RoleType.Ballet ? _dicDataBallet : _dicDataHiphop;
		return dic [roleData];
	}

	int GetRoleDataValue(ROLE_DATA roleData){
		return GetDataValue (_role, roleData);
	}
	/// <summary>
	/// Changes memory only; nothing reaches PlayerPrefs until SaveRoleData runs with the same Role.
	/// </summary>
	void SetRoleDataValue(ROLE_DATA roleData, int value){
		Dictionary<ROLE_DATA,int> dic = _role == RoleType.Ballet ? _dicDataBallet : _dicDataHiphop;
		dic [roleData] = value;
	}

	void ResetBalletData(){
		// The keys are copied to a list first, because assigning through the indexer while walking
		// Keys would break the enumeration.
		List<ROLE_DATA> keyList = new List<ROLE_DATA> (_dicDataBallet.Keys);
		for (int i = 0; i < keyList.Count; i++) {
			ROLE_DATA key = keyList [i];
			int val = 0;
			if (key == ROLE_DATA.HAIR) {
				val = 100;
			}
			_dicDataBallet [key] = val;
		}
	}
	void ResetHiphopData(){
		List<ROLE_DATA> keyList = new List<ROLE_DATA> (_dicDataHiphop.Keys);
		for (int i = 0; i < keyList.Count; i++) {
			ROLE_DATA key = keyList [i];
			int val = 0;
			if (key == ROLE_DATA.HAIR) {
				val = 100;
			}
			_dicDataHiphop [key] = val;
		}
	}

	/// <summary>
	/// Clears only the current role's look slots back to their defaults, HAIR to 100 and the rest
	/// to 0, and keeps PASSED_LEVEL. It changes memory only.
	/// </summary>
	public void ResetMakeupData(){
		Dictionary<ROLE_DATA,int> dic = _role == RoleType.Ballet ? _dicDataBallet : _dicDataHiphop;
		List<ROLE_DATA> keyList = new List<ROLE_DATA> (dic.Keys);
		for (int i = 0; i < keyList.Count; i++) {
			ROLE_DATA key = keyList [i];
			if (key == ROLE_DATA.PASSED_LEVEL) {
				continue;
			}
			int val = 0;
			if (key == ROLE_DATA.HAIR) {
				val = 100;
			}
			dic [key] = val;
		}
	}

	/// <summary>
	/// Writes every slot of the current role only, one PlayerPrefs int per slot, then flushes once.
	/// </summary>
	public void SaveRoleData(){
		// save data
		Dictionary<ROLE_DATA,int> dic = _role == RoleType.Ballet ? _dicDataBallet : _dicDataHiphop;
		foreach (ROLE_DATA key in dic.Keys) {
			int val = dic [key];
			string saveKey = string.Format (_prefsRoleDataKeyFormat, _role.ToString(), key.ToString ());
			PlayerPrefs.SetInt (saveKey, val);
		}
		PlayerPrefs.Save ();
	}

	void InitDicStageData(){
		_dicStageData.Clear ();
		foreach(STAGE_DATA data in System.Enum.GetValues(typeof(STAGE_DATA))){
			string keyValue = string.Format (_prefsStageDataKeyFormat, data.ToString ());
			// Each stage slot falls back to 1 when no value is stored.
			int val = PlayerPrefs.GetInt (keyValue, 1);
			_dicStageData.Add (data, val);
		}
	}

	void ResetStageData(){
		// Sets every stage slot to 0 in memory; nothing is written until SaveStageData.
		List<STAGE_DATA> keyList = new List<STAGE_DATA> (_dicStageData.Keys);
		for (int i = 0; i < keyList.Count; i++) {
			STAGE_DATA key = keyList [i];
			_dicStageData [key] = 0;
		}
	}

	int GetStageDataValue(STAGE_DATA stageData){
		return _dicStageData [stageData];
	}

	void SetStageDataValue(STAGE_DATA stageData, int value){
		_dicStageData [stageData] = value;
	}

	public void SaveStageData(){
		// save data
		foreach (STAGE_DATA key in _dicStageData.Keys) {
			int val = _dicStageData [key];
			string saveKey = string.Format (_prefsStageDataKeyFormat, key.ToString ());
			PlayerPrefs.SetInt (saveKey, val);
		}
		PlayerPrefs.Save ();
	}

    /// <summary>
    /// The level counters and map position are written to PlayerPrefs here; the role and stage
    /// dictionaries are reset only in memory.
    /// </summary>
    public void Reset()
    {
        UnlockLevelIndex = 0;
        MapPlayerIndex = 0;

		Role = RoleType.Ballet;
		// A separate helper is used because the CurrentLevelIndex setter never lowers the value.
		ResetCurrentIndex ();
		ResetPassIndex ();
		ResetBalletData ();

		// hiphop
		ResetHiphopData ();

		ResetStageData ();

		_showRateUsOnMap = false;
        _lastSceneType = LockManager.SCENE_TYPE.NONE;
    }
		
	RoleType _role;
	public RoleType Role {
		set { 
			_role = value; 
		}
		get { return _role; }
	}
		
    //----------------------------------------------------------
    #region Profiles
    //----------------------------------------------------------
    private int _unlockLevelIndex;

    public int UnlockLevelIndex
    {
        get { return _unlockLevelIndex; }
        set
        {
            _unlockLevelIndex = value;
            PlayerPrefs.SetInt(KEY_UNLOCK_LEVEL_INDEX, _unlockLevelIndex);
            PlayerPrefs.Save();
        }
    }

    private int _currentLevelIndex = 1;

    public int CurrentLevelIndex
    {
        get 
        {
            // While AllLevelPass is set, reads return 100 whatever is stored.
            if(AllLevelPass)
            {
                return 100;
            }
            return _currentLevelIndex;
        }
        set
        {
            // Values can only rise: with 3 stored, setting 2 keeps 3 and setting 5 stores 5. The
            // result is saved either way.
            int val = value;
            if (val <= _currentLevelIndex)
            {
                val = _currentLevelIndex;
            }
            _currentLevelIndex = val;
            PlayerPrefs.SetInt(KEY_CURRENT_LEVEL_INDEX, _currentLevelIndex);
            PlayerPrefs.Save();
        }
    }
	void ResetCurrentIndex()
	{
		_currentLevelIndex = 1;
		PlayerPrefs.SetInt(KEY_CURRENT_LEVEL_INDEX, _currentLevelIndex);
		PlayerPrefs.Save();
	}


    private int _passLevelIndex;

    public int PassLevelIndex
    {
        get
        {
            return _passLevelIndex;
        }
        set
        {
            int val = value;
            // Rises only, like CurrentLevelIndex; ResetPassIndex is the way back to 0.
            if (val <= _passLevelIndex)
            {
                val = _passLevelIndex;
            }
            _passLevelIndex = val;
            PlayerPrefs.SetInt(KEY_PASS_LEVEL_INDEX, _passLevelIndex);
            PlayerPrefs.Save();
        }
    }

	void ResetPassIndex(){
		_passLevelIndex = 0;
		PlayerPrefs.SetInt (KEY_PASS_LEVEL_INDEX, _passLevelIndex);
		PlayerPrefs.Save ();
	}

    private int _mapPlayerIndex;
    public int MapPlayerIndex
    {
        get { return _mapPlayerIndex; }
        set
        {
            _mapPlayerIndex = value;
            PlayerPrefs.SetInt(KEY_MAP_PLAYER_INDEX, _mapPlayerIndex);
            PlayerPrefs.Save();
        }
    }

	/// <summary>
	/// Kept in memory only and not touched by Reset.
	/// </summary>
	Vector2 _fromLevelPos = Vector2.zero;
	public Vector2 FromLevelPos{
		get { return _fromLevelPos; }
		set { _fromLevelPos = value; }
	}

    private int _level4MatchTimes;

    public int Level4MatchTimes
    {
        get { return _level4MatchTimes; }
        set
        {
            _level4MatchTimes = value;
            PlayerPrefs.SetInt(KEY_LEVEL_4_MATCH_TIMES, _level4MatchTimes);
            PlayerPrefs.Save();
        }
    }

	// role
	public int RolePassedLevelIndex {
		// Reads and writes go to whichever dictionary the current Role selects, so changing Role
		// changes what these Role* properties return.
		set { 
			SetRoleDataValue(ROLE_DATA.PASSED_LEVEL, value); 
		}
		get {
			return GetRoleDataValue (ROLE_DATA.PASSED_LEVEL);
		}
	}

	// character index
	public int RoleHairIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.HAIR, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.HAIR);
		}
	}

	public int RoleEyeshadowIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.EYESHADOW, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.EYESHADOW);
		}
	}

	public int RoleEyebrowIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.EYEBROW, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.EYEBROW);
		}
	}

	public int RoleEyelashIndex{
		set {
			SetRoleDataValue(ROLE_DATA.EYELASH, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.EYELASH);
		}
	}

	public int RoleBlusherIndex{
		set {
			SetRoleDataValue(ROLE_DATA.BLUSHER, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.BLUSHER);
		}
	}

	public int RoleLipIndex{
		set {
			SetRoleDataValue(ROLE_DATA.LIP, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.LIP);
		}
	}

	public int RoleTopIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.TOP, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.TOP);
		}
	}

	public int RoleBottomIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.BOTTOM, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.BOTTOM);
		}
	}

	public int RoleHeadwearIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.HEADWEAR, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.HEADWEAR);
		}
	}

	public int RoleShoeIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.SHOE, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.SHOE);
		}
	}

	public int RoleBraceletIndex{
		set { 
			SetRoleDataValue(ROLE_DATA.BRACELET, value);
		}
		get {
			return GetRoleDataValue (ROLE_DATA.BRACELET);
		}
	}

	// stage data
	public int StageBackdropIndex{
		// The stage slots are shared by both roles and kept only in memory until SaveStageData.
		set { 
			SetStageDataValue(STAGE_DATA.BACKDROP, value);
		}
		get {
			return GetStageDataValue (STAGE_DATA.BACKDROP);
		}
	}

	public int StageMusicIndex{
		set {
			SetStageDataValue(STAGE_DATA.MUSIC, value);
		}
		get {
			return GetStageDataValue (STAGE_DATA.MUSIC);
		}
	}

	public int StageSoundboxIndex{
		set { 
			SetStageDataValue(STAGE_DATA.SOUNDBOX, value);
		}
		get {
			return GetStageDataValue (STAGE_DATA.SOUNDBOX);
		}
	}

	public int StageFloorIndex{
		set { 
			SetStageDataValue(STAGE_DATA.FLOOR, value);
		}
		get {
			return GetStageDataValue (STAGE_DATA.FLOOR);
		}
	}

	public int StageLightingIndex{
		set { 
			SetStageDataValue(STAGE_DATA.LIGHTING, value);
		}
		get {
			return GetStageDataValue (STAGE_DATA.LIGHTING);
		}
	}

	#endregion

	//----------------------------------------------------------
	#region Random sidebar sound
	//----------------------------------------------------------
	List<int> _listSidebarSoundEffect = new List<int>();
	/// <summary>
	/// Counts calls so a sound plays only on the first of each three: 1 plays, 2 returns, 3 returns
	/// and sets the counter back to 0.
	/// </summary>
	int _playSidebarSoundEffectCount = 0;
	public void PlayRandomSidebarSoundEffect(int specifiedIndex = -1){
		// A specified index starts a fresh cycle, so that call always plays.
		if (specifiedIndex != -1) {
			_listSidebarSoundEffect.Clear ();
			_playSidebarSoundEffectCount = 0;
		}

		_playSidebarSoundEffectCount++;
		if (_playSidebarSoundEffectCount > 1) {
			int checkCount = 2;
			if (_playSidebarSoundEffectCount > checkCount) {
				_playSidebarSoundEffectCount = 0;
			}
			return;
		}

		// The pool refills with 0 to 5 when it runs empty, so each number plays once before any
		// repeats.
		if (_listSidebarSoundEffect.Count == 0) {
			int totalCount = 6;
			for (int i = 0; i < totalCount; i++) {
				_listSidebarSoundEffect.Add (i);		
			}
		}
		// specifiedIndex is a position in the pool; right after the clear the pool is 0 to 5, so
		// the position equals the sound number, and a value outside 0 to 5 throws.
		int randIndex = specifiedIndex != -1 ? specifiedIndex : Random.Range (0, _listSidebarSoundEffect.Count);
		int num = _listSidebarSoundEffect [randIndex];
		_listSidebarSoundEffect.Remove (num);

		// The chosen number becomes the clip path, for example 3 gives "SidebarSoundEffect/3".
		AudioManager.Instance.PlaySoundEffect (string.Format ("SidebarSoundEffect/{0}", num), 1f, 0f, true);
	}
	#endregion

	//----------------------------------------------------------
	#region Factory level save info
	//----------------------------------------------------------
	void AddTargetTextureToList(ref List<Texture2D> list, Transform target, Vector2 saveSize){
		// Adds one layer for a target that has an enabled SpriteRenderer or a set-up
		// RenderTexturePainter. Any other target adds nothing.
		Texture2D tex = null;

		if (null != target.GetComponent <SpriteRenderer> ()) {
			if (!target.GetComponent <SpriteRenderer> ().enabled) {
				return;
			}
			// This is the whole texture behind the sprite, not a crop of the sprite's own area.
			tex = target.GetComponent <SpriteRenderer> ().sprite.texture;
		} else if (null != target.GetComponent <RenderTexturePainter> ()) {
			RenderTexturePainter renderTexturePainter = target.GetComponent <RenderTexturePainter> ();
			if (!renderTexturePainter.isInited) {
				return;
			}
			RenderTexture renderT = target.GetComponent<RenderTexturePainter> ().renderTexture;
			// ReadPixels reads from the active render texture, so the painter's texture is made
			// active and the previous one is put back afterwards.
			RenderTexture preActive = RenderTexture.active;
			RenderTexture.active = renderT;

			tex = new Texture2D (target.GetComponent <RenderTexturePainter> ().canvasWidth, target.GetComponent <RenderTexturePainter> ().canvasHeight);       
			tex.ReadPixels (new Rect (0, 0, renderT.width, renderT.height), 0, 0);
			tex.Apply ();

			RenderTexture.active = preActive;
		} else {
			return;
		}

		int textureWidth = tex.width;
		int textureHeight = tex.height;
		// Only a positive width and height both replace the source size; for example (256, 256)
		// scales every layer to 256 by 256, and (0, 256) keeps the native size.
		if (saveSize.x > 0 && saveSize.y > 0) {
			textureWidth = (int)(saveSize.x);
			textureHeight = (int)(saveSize.y);
		}
		// The blit through a temporary render texture does the scaling, and it is read back into a
		// new Texture2D below.
		RenderTexture scaledRender = RenderTexture.GetTemporary(textureWidth, textureHeight, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
		Graphics.Blit(tex, scaledRender);
		// The sprite's texture belongs to the sprite, so only the painter's copy is destroyed.
		if (null == target.GetComponent <SpriteRenderer> ()) {
			// The painter's copy was made above for this blit alone.
			Object.Destroy (tex);
		}
		RenderTexture preRender = RenderTexture.active;
		RenderTexture.active = scaledRender;

		Texture2D targetTexture = new Texture2D(textureWidth, textureHeight);
		targetTexture.ReadPixels(new Rect(0, 0, scaledRender.width, scaledRender.height), 0, 0);
		targetTexture.Apply();

		RenderTexture.active = preRender;
		// The temporary texture goes back to Unity's pool once its pixels are copied out.
		RenderTexture.ReleaseTemporary (scaledRender);
		list.Add (targetTexture);
	}

	/// <summary>
	/// Stacks the target and then each direct child in child order, so later children draw over
	/// earlier ones; grandchildren are not read. Nothing is written when no layer is found.
	/// </summary>
	public void SaveTargetAsPNG(Transform target, string saveName, Vector2 saveSize){
		// first get texture
		List<Texture2D> listTexture = new List<Texture2D>();
		AddTargetTextureToList (ref listTexture, target, saveSize);
		for (int i = 0; i < target.childCount; i++) {
			AddTargetTextureToList (ref listTexture, target.GetChild (i), saveSize);
		}
		// operator texture
		if (listTexture.Count == 0) {
			return;
		}
		Texture2D finalTexture = listTexture[0];
		if (listTexture.Count > 1) {
			Texture2D firstTexture = listTexture [0];
			Color[] firstColor = firstTexture.GetPixels ();
			// Pixels are matched by array index, so the layers are expected to share the first
			// layer's size, which a positive saveSize gives them. The result starts as transparent
			// black.
			Color[] resultColor = new Color[firstColor.Length];
			for (int i = 0; i < listTexture.Count; i++) {
				Texture2D targetTexture = listTexture [i];
				Color[] targetColor = targetTexture.GetPixels ();
				for (int index = 0; index < resultColor.Length; index++) {
					// Each layer is blended in by its own alpha. For example, red at alpha 0.5
					// over the starting transparent black gives (0.5, 0, 0, 0.25), and an alpha of
					// 1 replaces the pixel outright.
					resultColor [index] = Color.Lerp (resultColor[index], targetColor[index], targetColor[index].a);
				}
			}
			finalTexture = new Texture2D(firstTexture.width, firstTexture.height);
			finalTexture.SetPixels (resultColor);
			finalTexture.Apply ();
		}
		// With a single layer, that layer is saved as it is, without blending.
		SaveTextureToLocal (finalTexture, saveName);
		// The layers and the blend were made for this save alone.
		foreach (Texture2D texture in listTexture) {
			Object.Destroy (texture);
		}
		Object.Destroy (finalTexture);
	}

	void SaveTextureToLocal(Texture2D texture, string fileName){
		byte[] bytes = texture.EncodeToPNG();
		// An empty encoding leaves any existing file as it was.
		if (null == bytes || bytes.Length == 0) {
			return;
		}
		// Writes "tmp_<fileName>.png" under persistentDataPath, and WriteAllBytes replaces any
		// file of that name.
		string name = string.Format ("tmp_{0}.png", fileName);
		string path = Application.persistentDataPath + "/" + name;
		File.WriteAllBytes(path, bytes);
	}

	#endregion
}
