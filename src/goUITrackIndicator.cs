/*
 * Drives a train display whose layout depends on a mode: each mode has its own root object.
 * ChangeMode hides the old root, shows the new one and re-caches the child objects through
 * searchObj. Every frame, Update reads the goTrackScene train to step the brake lamp, brake gauge,
 * mascon lamp and three-digit speed, then refreshes the route guide and the blinking info sprite.
 * Callers push state through setters such as SetInfoType, SetStopRate and SetStname. They start a
 * short per-frame message animation with SetMsgNo and poll IsMsgEnd until it reports completion.
 */
using Framework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class goUITrackIndicator : goBehaviourBase
{
	public enum eMode
	{
		None = 0,
		Driver,
		Departures,
		Brake,
	}

	/// <summary>
	/// One per-frame step of a message animation. Returns true once the animation has finished.
	/// </summary>
	private delegate bool Method();
	/// <summary>
	/// Indexed by eMsgId, so its order in Start must match the enum members Hyouka00 through Curve.
	/// </summary>
	private Method[] _method = null;

	/// <summary>
	/// State of the one running message: the step counter, a scale value used by method_Hyouka, the
	/// argument from SetMsgNo and the displayed object.
	/// </summary>
	private int _seqStep = 0;
	private float _seqWork = 0f;
	private int _seqArg = 0;
	private GameObject _seqObj = null;

	private eMode _mode = eMode.None;
	private GameObject _textObj = null;
	private Text _text = null;

	private GameObject _rootObj = null;

	private GameObject _routeguideImageObj = null;
	private Image _routeguideImage = null;
    private GameObject _routeIconImageObj = null;


    private Sprite[] _routeguideImageSpr = null;

    private GameObject _iconImageObj = null;

	private GameObject _brakeImageObj = null;
	/// <summary>
	/// Gauge rotation in degrees. It is kept within 0 to 90 and eased toward _lampIndex * 45 in
	/// Update.
	/// </summary>
	private float _brakeAngle = 0f;

	private GameObject _lampImageObj = null;
	private Image _lampImage = null;
	private Sprite[] _lampImageSpr = null;
	/// <summary>
	/// Ranges from 0 to 2 and moves one step per frame: up while the gear is 0, down otherwise.
	/// </summary>
	private int _lampIndex = 0;

	private GameObject _masconImageObj = null;
	private Image _masconImage = null;
	private Sprite[] _masconImageSpr = null;
	/// <summary>
	/// -1 hides the lamp. Otherwise it is 0 to 2, derived from the gear ratio.
	/// </summary>
	private int _masconIndex = 0;

	/// <summary>
	/// Holds the ones, tens and hundreds digit objects in that order, as searchObj adds them.
	/// </summary>
	private List<GameObject> _speedImageObjList = new List<GameObject>();
	private Sprite[] _speedImageSpr01 = null;
	private Sprite[] _speedImageSpr00 = null;

	private Sprite[] _trainnameImageSpr = null;

	private GameObject _light00ImageObj = null;
	private GameObject _light01ImageObj = null;

    private GameObject _stnameImageObj = null;
	private Image _stnameImage = null;
	private Sprite[] _stnameImageSpr = null;
    
    private GameObject _homeStnameImageObj = null;
	private Image _homeStnameImage = null;

    public enum eInfoType
    {
        Door = 0,
        Brake,
        Accel,
        Departures,
        Arrival,
        Soon,
        Consolidated,
        Release,
        None,
    }

    private GameObject _infoImageObj = null;
	private Image _infoImage = null;
	private Sprite[] _infoImageSpr = null;
	private eInfoType _infoType = eInfoType.None;
	private int _infoWork = 0;

	/// <summary>
	/// Values 0 to 4 index both _method and _msgObjList. None (-1) means no message sequence is
	/// running.
	/// </summary>
	public enum eMsgId
	{
		None = -1,
		Hyouka00,
		Hyouka01,
		Hyouka02,
		Trainname,
		Curve,

		Num,
	};

	/// <summary>
	/// Children of msg_root in hierarchy order, so the child order must line up with eMsgId.
	/// </summary>
	private List<GameObject> _msgObjList = new List<GameObject>();
	private int _msgSeqNo = (int)eMsgId.None;
	/// <summary>
	/// Starts true so that IsMsgEnd reports finished before any message is set.
	/// </summary>
	private bool _seqMsgEnd = true;

	//	Awake is called when the script instance is being loaded.
	public virtual void Awake()
	{
		// Update and the setters index these arrays directly. Each sheet therefore needs enough
		// sprites for the largest index used, e.g. three for the brake lamp and ten for each digit
		// set.
		_lampImageSpr = Resources.LoadAll<Sprite>("Station/Texture/brake_lamp00");
		_masconImageSpr = Resources.LoadAll<Sprite>("Station/Texture/mascon_lamp00");
		_speedImageSpr00 = Resources.LoadAll<Sprite>("Station/Texture/su_00");
		_speedImageSpr01 = Resources.LoadAll<Sprite>("Station/Texture/su_01");

		_routeguideImageSpr = Resources.LoadAll<Sprite>("Texture/routeguide00");

		_infoImageSpr = Resources.LoadAll<Sprite>("Texture/info00");

		_trainnameImageSpr = Resources.LoadAll<Sprite>("Texture/train_name00");

		_stnameImageSpr = Resources.LoadAll<Sprite>("Texture/Train/st_name00");
	}

	//	Use this for initialization
	public virtual void Start()
	{
		GameObject rootObj = GameObjectExtensions.FindDeep(this.gameObject, "msg_root", false, false);
		if(rootObj != null){
			for(int i = 0 ; i < rootObj.transform.childCount ; i++){
				GameObject go = rootObj.transform.GetChild(i).gameObject;
				// Every message object starts hidden. A sequence method shows it on its first
				// step.
				go.SetActive(false);
				_msgObjList.Add(go);
			}
		}

		_method = new Method[]{
			method_Hyouka,		// eMsgId.Hyouka00
			method_Hyouka,		// eMsgId.Hyouka01
			method_Hyouka,		// eMsgId.Hyouka02
			method_Trainname,	// eMsgId.Trainname
			method_Curve,		// eMsgId.Curve
		};

		_textObj = GameObjectExtensions.FindDeep(this.gameObject, "info_text", true, false);
		if(_textObj != null){
			_text = _textObj.GetComponent<Text>();
		}

		// 初期モード
		ChangeMode(eMode.Driver);
	}

	//	Update is called every frame, if the MonoBehaviour is enabled.
	public virtual void Update()
	{
		goTrackScene scene = goSingletonBehaviour<goTrackScene>.Instance;

		goTrain train = scene.GetTrain();
		// A gear of 0 counts as unpowered: the brake lamp index climbs and the mascon lamp is
		// hidden.
		int gear = train.GetGearRatio();
		if(gear == 0)
        {
			if(_lampIndex < 2){
				_lampIndex++;
			}
			if(train.IsSpeedChange()){
				SetInfoText("減速中");
			}else{
				SetInfoText("停止中");
			}
			_masconIndex = -1;
        }
        else
        {
			if(_lampIndex > 0){
				_lampIndex--;
			}
			// Gear 1 gives index 0; gear 3 or higher gives 2.
			_masconIndex = Mathf.Clamp(gear-1, 0, 2);
			if(train.IsSpeedChange()){
				if(train.IsSpeedUp()){
					SetInfoText("加速中");
				}else{
					SetInfoText("減速中");
				}
			}else{
				SetInfoText("走行中");
			}
        }

		// ライト制御
		if(train != null)
		{
			SetLightDisp(train.IsLight());
		}

		// ルートガイド
		updateRoute();

		// Info
		updateInfo();

		// ブレーキランプ		
		if(_lampImage){
			_lampImage.sprite = _lampImageSpr[_lampIndex];

			// アニメーションθ
			float rot = _lampIndex * 45f - _brakeAngle;
			// The target angle is 0, 45 or 90 degrees for lamp index 0, 1 or 2. The gauge moves 6
			// degrees per frame toward it, so going from 0 toward 90 takes 15 frames.
			if(rot != 0f){
				if(rot > 0){
					_brakeAngle = Mathf.Clamp(_brakeAngle + 6f, 0f, 90f);
				}
				else{
					_brakeAngle = Mathf.Clamp(_brakeAngle - 6f, 0f, 90f);
				}
			}

			// ブレーキゲージ
			if(_brakeImageObj != null){
				_brakeImageObj.transform.localEulerAngles = new Vector3(0,0, _brakeAngle);
			}
		}

		// スピード表示
		int idx = 0;
		if(_speedImageObjList.Count > 0)
		{
			int speed = (int)train.GetSpeed();
			// Digits come from repeated % 10 and / 10. The ones digit is always shown, and a
			// higher digit only while the remaining speed is non-zero. So 85 shows 8 and 5 with
			// the hundreds hidden, while 105 keeps its middle 0.
			foreach(var item in _speedImageObjList)
			{
				if(item != null){
					if(idx == 0 || speed != 0){
						item.SetActive(true);

						Image img = item.GetComponent<Image>();
						int num = speed % 10;
						// Driver mode uses the su_00 digits; every other mode uses su_01.
						if(_mode == eMode.Driver){
							img.sprite = _speedImageSpr00[num];
						}else{
							img.sprite = _speedImageSpr01[num];
						}
					}else{
						item.SetActive(false);
					}
				}

				// Runs even for a null slot, so digit positions stay aligned with list order.
				speed = speed / 10;
				idx++;
			}
		}


		// マスコンランプ
		if(_masconImageObj != null && _masconImage != null){
			if(_masconIndex != -1){
				// Sprite order is reversed: mascon index 0 shows sprite 2 and index 2 shows sprite
				// 0.
				int spriteIndex = Mathf.Clamp(2-_masconIndex, 0, 2);
				_masconImage.sprite = _masconImageSpr[spriteIndex];
				_masconImageObj.SetActive(true);
			}else{
				_masconImageObj.SetActive(false);
			}
		}

		// メッセージ用
		if(_msgSeqNo != (int)eMsgId.None){
			// Runs the current sequence step once per frame and stores whether it has finished,
			// for IsMsgEnd.
			_seqMsgEnd = _method[_msgSeqNo]();
		}
	}

	//==================================================================
	// ルートガイド制御
	//==================================================================
	private void updateRoute()
	{
		if(_routeguideImageObj != null)
		{
			goRouteManager routeMgr = goSingletonBehaviour<goRouteManager>.Instance;

			// 車庫オフセット制御
			if(routeMgr != null)
			{
				int depot = (int)routeMgr.GetDepot();
				//各駅通過判定
				int index = routeMgr.GetDepotIndex();
				//駅間の内分点取得
				float per = routeMgr.GetSectionPer();

				Vector3 pos = _routeguideImage.transform.localPosition;
				// Depot values below 3 shift the guide right by 48 per step, e.g. depot 1 gives
				// 96. Values of 3 or more give 0.
				float offset = 3 - depot >= 0 ? (3 - depot) * 48.0f : 0;
				pos.x = offset;
				_routeguideImage.transform.localPosition = pos;
				// The guide sprite is chosen by depot, so _routeguideImageSpr needs an entry for
				// every depot value.
				_routeguideImage.sprite = _routeguideImageSpr[depot];

                pos = _routeIconImageObj.transform.localPosition;

                // Station slots are 66 units apart, starting 264 left of the offset, and per moves
                // the icon between two slots. E.g. index 2, per 0.5 and offset 96 give 132 + 96 -
                // 264 + 33 = -3.
                pos.x = index * 66 + offset;
                pos.x = pos.x - 264.0f;
                //駅間を進ませる
                pos.x += per * 66; 
                _routeIconImageObj.transform.localPosition = pos;
            }

		}
	}

	//==================================================================
	// インフォ制御
	//==================================================================
	private void updateInfo()
	{
		if(_infoImageObj != null)
		{
			if(_infoType != eInfoType.None)
			{
				// Each info type owns two consecutive sprites, at 2 * type and 2 * type + 1; e.g.
				// Brake uses 2 and 3.
				int idx = (int)_infoType*2;
				// The counter cycles 1 to 59 and then 0. Dividing by 30 switches between the two
				// sprites every 30 frames.
				_infoWork = (_infoWork+1)%60;
				idx += _infoWork / 30;
				_infoImage.sprite = _infoImageSpr[idx];
				_infoImageObj.SetActive(true);
			}
			else
			{
				_infoImageObj.SetActive(false);
				// Reset so the blink starts on the first sprite the next time a type is set.
				_infoWork = 0;
			}
		}
	}

	// モード変更
	public void ChangeMode(eMode mode)
	{
		// フラグの制御
		if(_mode != mode){
			// Only a real mode change touches the roots, so repeated calls with the same mode do
			// not search the hierarchy again.
			if(_rootObj != null){
				_rootObj.SetActive(false);
			}
			switch(mode)
			{
				case eMode.Driver:
					_rootObj = GameObjectExtensions.FindDeep(this.gameObject, "driver_root", true, false);
					break;
				case eMode.Departures:
					_rootObj = GameObjectExtensions.FindDeep(this.gameObject, "departures_root", true, false);
					break;
				case eMode.Brake:
					_rootObj = GameObjectExtensions.FindDeep(this.gameObject, "brake_root", true, false);
					break;
			}
			if(_rootObj != null){
				_rootObj.SetActive(true);
			}

			// Each mode root holds its own copies of the same named parts, so every cached
			// reference is refreshed for the new root.
			searchObj(_rootObj);
		}

		_mode = mode;
	}

	// モード毎の違うオブジェクト検索
	private void searchObj(GameObject rootObj)
	{
		// A missing root keeps every reference from the previous mode.
		if(rootObj == null){
			return;
		}

		// Object fields are overwritten with the lookup result, null included. Component fields
		// change only when the object is found, and Update checks the object fields before use.
		_routeguideImageObj = GameObjectExtensions.FindDeep(rootObj, "routeguide_image", true, false);
		if(_routeguideImageObj != null)
		{
			_routeguideImage = _routeguideImageObj.GetComponent<Image>();
		}
        _routeIconImageObj = GameObjectExtensions.FindDeep(rootObj, "routeicon_image", true, false);
        


        _infoImageObj = GameObjectExtensions.FindDeep(rootObj, "info_image", true, false);
		if(_infoImageObj != null)
		{
			_infoImage = _infoImageObj.GetComponent<Image>();
		}

		_iconImageObj = GameObjectExtensions.FindDeep(rootObj, "icon_image", true, false);

        _brakeImageObj = GameObjectExtensions.FindDeep(rootObj, "brake_image", true, false);

		_lampImageObj = GameObjectExtensions.FindDeep(rootObj, "lamp_image", true, false);
		if(_lampImageObj != null)
		{
			_lampImage = _lampImageObj.GetComponent<Image>();
		}

		_masconImageObj = GameObjectExtensions.FindDeep(rootObj, "mascon_image", true, false);
		if(_masconImageObj != null)
		{
			_masconImage = _masconImageObj.GetComponent<Image>();
		}

		_stnameImageObj = GameObjectExtensions.FindDeep(rootObj, "stname_image", true, false);
		if(_stnameImageObj != null)
		{
			_stnameImage = _stnameImageObj.GetComponent<Image>();
		}
		_homeStnameImageObj = GameObjectExtensions.FindDeep(rootObj, "StName", true, false);
		Debug.Log("home name:"+_homeStnameImageObj);
		if(_homeStnameImageObj != null)
		{
			_homeStnameImage = _homeStnameImageObj.GetComponent<Image>();
			Debug.Log("home name image:"+_homeStnameImage);
		}

		_light00ImageObj = GameObjectExtensions.FindDeep(rootObj, "light00_image", true, false);
		_light01ImageObj = GameObjectExtensions.FindDeep(rootObj, "Light", true, false);


		// Always three entries, possibly null, which Update's digit loop relies on for its ones,
		// tens and hundreds order.
		_speedImageObjList.Clear();
		_speedImageObjList.Add(GameObjectExtensions.FindDeep(rootObj, "speed_num001", true, false));	// 一桁
		_speedImageObjList.Add(GameObjectExtensions.FindDeep(rootObj, "speed_num010", true, false));	// 十桁
		_speedImageObjList.Add(GameObjectExtensions.FindDeep(rootObj, "speed_num100", true, false));	// 百桁
	}

    public void SetStopRate(float rate)
    {
        if (_iconImageObj == null)
        {
            return;
        }

        // Maps rate linearly onto 288 units leftward from x = 252: rate 0 gives 252, 0.5 gives 108
        // and 1 gives -36.
        float px = 288f;
        float speed = px * rate;
        Vector3 pos = _iconImageObj.transform.localPosition;
        float posX = 252-speed;
        pos.x = posX;
        _iconImageObj.transform.localPosition = pos;
    }

    public bool IsMsgEnd(){
		return _seqMsgEnd;
	}

	/// <summary>
	/// Starts a message sequence at step 0; Update then calls its method every frame. msgId must be
	/// 0 to 4, because it indexes _msgObjList.
	/// </summary>
	public void SetMsgNo(eMsgId msgId, int arg=0)
	{
		setSeqMsgNo(msgId);
		_seqMsgEnd = false;
		// Only method_Trainname reads the argument, as an index into the train name sprites.
		_seqArg = arg;
		_seqObj = _msgObjList[(int)msgId];
	}

	public void ResetMsg()
	{
		// Hides the object and stops Update from calling a sequence method. _seqMsgEnd keeps its
		// last value.
		_seqObj.SetActive(false);
		_msgSeqNo = (int)eMsgId.None;
	}

	public void SetLightDisp(bool disp)
	{
		if(_light00ImageObj != null && _light01ImageObj != null){
			if(disp){
				_light00ImageObj.SetActive(true);
				_light01ImageObj.SetActive(true);
			}else{
				_light00ImageObj.SetActive(false);
				_light01ImageObj.SetActive(false);
			}
		}
	}

	public void SetInfoType(eInfoType type)
	{
		// Only a change restarts the blink counter, so calling this every frame with the same type
		// keeps the blink running.
		if(_infoType != type){
			_infoType = type;
			_infoWork = 0;
		}
	}

	public void SetStname(goRouteManager.eStationId stationId)
	{
		if(_stnameImageObj != null){
			_stnameImage.sprite = _stnameImageSpr[(int)stationId];
		}
	}

	public void SetHomeStname(goRouteManager.eStationId stationId)
	{
		Debug.Log("SetHomeStname:"+stationId);
		if(_homeStnameImageObj != null){
			// Home names use the same sprite sheet shifted by one, e.g. a station id of 3 shows
			// sprite 2.
			_homeStnameImage.sprite = _stnameImageSpr[(int)stationId - 1];
		}
	}

	public void SetInfoText(string str)
	{
	}

	private void setSeqMsgNo(eMsgId msgId, int seqStep=0)
	{
		_msgSeqNo = (int)msgId;
		_seqStep = seqStep;
	}

	private bool method_Hyouka()
	{
		// Step 0 shows the object at scale 2. Step 1 shrinks it by 0.33333 per frame (2, 1.66667,
		// 1.33334, 1.00001) until the value drops below 1 and snaps to 1. Step 2 reports the end,
		// and the method returns false until that step is reached.
		switch(_seqStep)
		{
		case 0:
			{
				_seqWork = 2f;
				_seqObj.transform.localScale = new Vector3(_seqWork, _seqWork, 1f);
				_seqObj.SetActive(true);
				_seqStep++;
			}
			break;
		case 1:
			{
				_seqWork = _seqWork - 0.33333f;
				if(_seqWork < 1f){
					_seqWork = 1f;
					_seqStep++;
				}
				_seqObj.transform.localScale = new Vector3(_seqWork, _seqWork, 1f);
			}
			break;
		case 2:
			{
				return true;
			}
		}

		return false;
	}

	private bool method_Trainname()
	{
		// Shows the object with sprite _seqArg on the first frame and reports finished from the
		// next frame on.
		if(_seqStep == 0)
		{
			_seqObj.SetActive(true);
			Image img = _seqObj.GetComponent<Image>();
			img.sprite = _trainnameImageSpr[_seqArg];
			_seqStep++;
			return false;
		}
	
		return true;
	}

	private bool method_Curve()
	{
		// Only shows the object; it reports finished from the second frame on.
		if(_seqStep == 0)
		{
			_seqObj.SetActive(true);
			_seqStep++;
			return false;
		}

		return true;
	}
}
