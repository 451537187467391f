/*
 * Drives one scene through a per-frame sequence: Update calls the delegate that _sequenceNo picks,
 * moving Load, LoadWait and Init on to Run, where clicks, effect scrolling and the cockpit clock
 * are handled. Init builds the camera, the UDP objects and both canvases, and only then starts a
 * coroutine that loads each received JPG into the background texture. SetTimeZone and SetWeather
 * need the canvas materials, so they may only run after createCanvas. OnGUI shows debug sliders
 * and writes them, plus the time-zone tint kept in the debug colour fields, into the background
 * shader on every GUI event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class goDrivingScene : goSceneBase<goDrivingScene>
{
	/// <summary>
	/// シーケンス番号
	/// </summary>
	public enum eSequenceNo
	{
		/// <summary>
		/// These values index _method, so their order must match the array built in Awake; Num has
		/// no entry there.
		/// </summary>
		Load = 0,
		LoadWait,
		Init,
		Run,
		Term,
		Num
	};

	/// <summary>
	/// シーケンス定義
	/// </summary>
	private delegate void Method();	// メソッド定義
	/// <summary>
	/// Stays null until Awake fills it, so Update does nothing before then.
	/// </summary>
	private Method[] _method = null;// メソッド
	private int _sequenceNo = 0;    // シーケンス番号
	/// <summary>
	/// Sub-step within the current sequence; SetSequenceNo resets it to 0 unless told otherwise.
	/// </summary>
	private int _seqStep    = 0;    // 汎用ステップ
	private float _seqWork  = 0f;   // 汎用ワーク

	/// <summary>
	/// カメラ
	/// </summary>
	private GameObject _cameraObj = null;
	private Camera _camera = null;

	/// <summary>
	/// UDP通信
	/// </summary>
	private GameObject _udpMngObj = null;
	private goUdpReceive _udpReceive = null;
	private goUdpSend _udpSend = null;

	/// <summary>
	/// キャンバス
	/// </summary>
	private GameObject _bgCanvasObj = null;
	private GameObject _cockpitCanvasObj = null;
	private TextAsset _jpgHeader = null;
	private Texture2D _bgTexture = null;
	private Material _bgMaterial = null;
	private GameObject _bgEftObj = null;
	private Image _bgEftImage = null;
	private Material _bgEftMaterial = null;
	/// <summary>
	/// Only y moves: 0.01 per Run frame, wrapped back below 1 (e.g. 1.01 becomes 0.01), so one loop
	/// takes about 100 frames.
	/// </summary>
	private Vector2 _bgEftOfs = Vector2.zero;
	private goUICockpitIndicator _cockpitIndicator = null;


	private enum eCameraType
	{
		Driver = 0,
		Audience
	};
	private eCameraType _cameraType = eCameraType.Driver;
	private enum eTimeZone
	{
		None = 0,
		Morning,
		Noon,
		Evening,
		Night,
		Dawn
	};
	/// <summary>
	/// None makes the clock follow real time; the other zones run from a preset hour.
	/// </summary>
	private eTimeZone _timeZone = eTimeZone.None;
	private enum eWeather
	{
		MostlySunny = 0,
		Snow
	};
	private eWeather _weather = eWeather.MostlySunny;
	/// <summary>
	/// _dateTime is the time shown on the cockpit; _oldDateTime is the real time of the last Run
	/// frame, used to advance _dateTime under a preset zone.
	/// </summary>
	private DateTime _dateTime;
	private DateTime _oldDateTime;

	/// <summary>
	/// デバッグ
	/// </summary>
	private float _debugColorR = 255;
	private float _debugColorG = 255;
	private float _debugColorB = 255;
	private Color _debugColor = Color.white;
	private float _debugAddColorR = 0;
	private float _debugAddColorG = 0;
	private float _debugAddColorB = 0;
	private Color _debugAddColor = Color.black;
	/// <summary>
	/// Percent values, divided by 100 before reaching the shader, so 100 gives 1.0; _bright has no
	/// slider and stays at 1.0.
	/// </summary>
	private float _debugBrightness = 100;
	private float _bright = 100;
	private float _saturate = 100;
	private float _contrast = 100;
	private float _hue = 100;
	private float _luminosity = 100;


	public goUdpSend UdpSend { get { return _udpSend; } }

	/// <summary>
	/// シーケンス番号設定
	/// </summary>
	public void SetSequenceNo(eSequenceNo sequenceNo, int seqStep = 0)
	{
		_sequenceNo = (int)sequenceNo;
		_seqStep = seqStep;
	}

	/// <summary>
	/// シーケンス番号チェック
	/// </summary>
	public bool IsSequenceNo(eSequenceNo sequenceNo)
	{
		return (_sequenceNo == (int)sequenceNo) ? true : false;
	}

	/// <summary>
	/// The order here must follow eSequenceNo, since Update indexes this array by its numeric
	/// value.
	/// </summary>
	public virtual void Awake()
	{
		// シーケンス初期化
		_method = new Method[] {
			method_Load,
			method_LoadWait,
			method_Init,
			method_Run,
			method_Term
		};
	}

	public virtual void Start()
	{
		// Both start at the same time, so the first Run frame's elapsed time is only one frame
		// long.
		_dateTime = DateTime.Now;
		_oldDateTime = DateTime.Now;

		SetSequenceNo(eSequenceNo.Load, 0);
	}

	public virtual void Update()
	{
		// メソッド呼び出し
		if(_method != null)
		{
			// _sequenceNo must stay in 0..4; setting Num (5) would index past the array.
			_method[_sequenceNo]();
		}
	}


	public virtual void OnApplicationQuit()
	{
		// UDP通信スレッド終了要求
		_udpReceive.Abort();
	}

	private void method_Load()
	{
		// リソースロード
		_jpgHeader = Resources.Load<TextAsset>("Jasc_CF35_Header");
		// Loading is synchronous, so Load finishes in a single frame.
		SetSequenceNo(eSequenceNo.LoadWait, 0);
	}

	private void method_LoadWait()
	{
		// ロード待ち
		SetSequenceNo(eSequenceNo.Init, 0);
	}

	private void method_Init()
	{
		// Step 0 and step 1 run on consecutive frames.
		switch(_seqStep)
		{
		case 0:
			// プラグイン初期化
			SnapShotPluginObject.Init();
			// カメラ生成
			createCamera();
			// UDP通信作成
			createUdp();
			// キャンバス生成
			createCanvas();
			// Started after createUdp and createCanvas, because the coroutine reads _udpReceive
			// and _bgTexture.
			StartCoroutine(bgCoroutine());
			_seqStep++;
			break;
		case 1:
			// Each setting is forced to its first value, not toggled as the default -1 would.
			SetCameraType((int)eCameraType.Driver);
			SetTimeZone((int)eTimeZone.None);
			SetWeather((int)eWeather.MostlySunny);
			// Pushes the clock once so the cockpit shows a time before the first Run frame.
			_cockpitIndicator.SetTime(_dateTime);
			// フェードイン
			Framework.goFadeManager.Instance.FadeIn(0.5f);
			// 動作設定
			SetSequenceNo(eSequenceNo.Run, 0);
			break;
		}
	}

	/// <summary>
	/// カメラ生成
	/// </summary>
	private void createCamera()
	{
		// カメラ生成
		GameObject load = Resources.Load<GameObject>("Driving/MainCamera");
		// The name is reset because Instantiate appends "(Clone)" to the copy.
		_cameraObj = (GameObject)Instantiate(load);
		_cameraObj.name = load.name;
		_cameraObj.transform.SetParent(transform);
		_cameraObj.transform.localPosition = Vector3.zero;
		_cameraObj.transform.localRotation = Quaternion.identity;
		_camera = _cameraObj.GetComponent<Camera>();
	}

	/// <summary>
	/// UDP通信作成
	/// </summary>
	private void createUdp()
	{
		// UDP管理オブジェクト生成
		_udpMngObj = new GameObject("UdpMngObj");
		_udpMngObj.transform.SetParent(transform);
		_udpMngObj.transform.localPosition = Vector3.zero;
		_udpMngObj.transform.localRotation = Quaternion.identity;
		// UDP受信作成
		_udpReceive = _udpMngObj.AddComponent<goUdpReceive>();
		// UDP送信作成
		_udpSend = _udpMngObj.AddComponent<goUdpSend>();
	}

	private void createCanvas()
	{
		// キャンバス生成
		GameObject load = Resources.Load<GameObject>("Canvas/bg_Canvas");
		_bgCanvasObj = (GameObject)Instantiate(load);
		_bgCanvasObj.name = load.name;
		_bgCanvasObj.transform.SetParent(transform);
		_bgCanvasObj.transform.localPosition = Vector3.zero;
		_bgCanvasObj.transform.localRotation = Quaternion.identity;
		// 全て端に
		for(int i = 0; i < _bgCanvasObj.transform.childCount; i++)
		{
			GameObject uiObj = _bgCanvasObj.transform.GetChild(i).gameObject;
			RectTransform rt = uiObj.GetComponent<RectTransform>();
			if(rt != null)
			{
				rt.sizeDelta = new Vector2(Screen.width, Screen.height);
			}
		}
		GameObject ui_bg_image = _bgCanvasObj.FindDeep("bg_image").gameObject;
		GameObject ui_eft_image = _bgCanvasObj.FindDeep("eft_image").gameObject;
		Image image_bg = ui_bg_image.GetComponent<Image>();
		// The sprite's own texture is kept, so the image shows new pixels when bgCoroutine reloads
		// it.
		_bgTexture = image_bg.sprite.texture;
		_bgMaterial = image_bg.material;
		// Starting shader values; OnGUI later overwrites them with slider value / 100.
		_bgMaterial.SetFloat("_Bright", 1.0f);
        _bgMaterial.SetFloat("_Saturate", 1.0f);
        _bgMaterial.SetFloat("_Contrast", 1.0f);
        _bgMaterial.SetFloat("_Hue", 1.0f);
        _bgMaterial.SetFloat("_Luminosity", 1.0f);

		_bgEftObj = ui_eft_image;
		_bgEftImage = _bgEftObj.GetComponent<Image>();
		_bgEftMaterial = _bgEftImage.material;

		// コックピット生成
		load = Resources.Load<GameObject>("Canvas/cockpit_Canvas");
		_cockpitCanvasObj = (GameObject)Instantiate(load);
		_cockpitCanvasObj.name = load.name;
		_cockpitCanvasObj.transform.SetParent(transform);
		_cockpitCanvasObj.transform.localPosition = Vector3.zero;
		_cockpitCanvasObj.transform.localRotation = Quaternion.identity;
		// Added at runtime; Init and Run feed it the time via SetTime.
		_cockpitIndicator = _cockpitCanvasObj.AddComponent<goUICockpitIndicator>();
	}

	private void method_Run()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// マウスのワールド座標を取得
			Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// point位置にコライダーがあるかどうか
			Collider2D hit = Physics2D.OverlapPoint(point);
			if(hit != null)
			{
				// Only a click on the object named light00_image acts, hiding light01_image.
				if(hit.transform.gameObject.name == "light00_image")
				{
					GameObject light01 = GameObject.Find("light01_image");
					// Find sees active objects only; a light already hidden is not found again.
					if(light01 != null)
					{
						light01.SetActive(false);
					}
				}
			}
		}

		if(_bgEftMaterial != null)
		{
			// The step is per frame, not per second, so scroll speed follows the frame rate.
			_bgEftOfs.y += 0.01f;
			if(_bgEftOfs.y > 1.0f)
			{
				_bgEftOfs.y -= 1.0f;
			}
			_bgEftMaterial.SetTextureOffset("_MainTex", _bgEftOfs);
		}
		// Under a preset zone the shown time moves with real elapsed time: Noon set at 12:00 shows
		// 12:01:30 after 90 real seconds.
		switch(_timeZone)
		{
		case eTimeZone.None:
			_dateTime = DateTime.Now;
			break;
		default:
			TimeSpan time = (DateTime.Now - _oldDateTime);
			_dateTime = _dateTime.Add(time);
			break;
		}
		// Must be refreshed every frame after the delta, so the next delta covers only one frame.
		_oldDateTime = DateTime.Now;
		_cockpitIndicator.SetTime(_dateTime);
	}

	private void method_Term()
	{
		// プラグイン開放
		SnapShotPluginObject.Destroy();
	}


    /// <summary>
    /// 背景コルーチン
    /// </summary>
	private IEnumerator bgCoroutine()
	{
		// Runs for the object's lifetime, checking once per frame; yield return 0 waits one frame.
		while(true)
		{
			if(_udpReceive.IsJpgChange() == true)
			{
				Debug.Log("JPGが送られてきた!!");
				byte[] jpg = _udpReceive.GetJpgData(true);
				// The header asset's bytes come first, then the received bytes: a 100-byte header
				// and 5000-byte JPG give 5100 bytes, with the JPG at offset 100.
				byte[] buf = new byte[_jpgHeader.bytes.Length + jpg.Length];
				_jpgHeader.bytes.CopyTo(buf, 0);
				jpg.CopyTo(buf, _jpgHeader.bytes.Length);
				// LoadImage replaces the texture's contents and size with the decoded image.
				_bgTexture.LoadImage(buf);
				_bgTexture.Apply();
			}
			yield return 0;
		}
	}

	/// <summary>
	/// カメラ種類設定
	/// </summary>
	public void SetCameraType(int type = -1)
	{
		// -1 toggles between the two camera types; any other value is stored as given.
		if(type == -1)
		{
			if(_cameraType == eCameraType.Driver)
			{
				type = (int)eCameraType.Audience;
			}
			else
			{
				type = (int)eCameraType.Driver;
			}
		}
		_cameraType = (eCameraType)type;
	}

	/// <summary>
	/// 時間帯設定
	/// </summary>
	public void SetTimeZone(int timeZone = -1)
	{
		// -1 cycles None, Morning, Noon, Evening, Night, Dawn and back: Dawn is 5, 5+1=6 reaches
		// the 6 enum values, so it wraps to 0.
		if(timeZone == -1)
		{
			Array enumValues = Enum.GetValues(typeof(eTimeZone));
			timeZone = (int)_timeZone + 1;
			if(timeZone >= enumValues.Length) timeZone = 0;
		}
		// Each zone sets the clock to a fixed hour of today and a grey multiplier; values outside
		// 0-5 match no case but are still stored.
		switch((eTimeZone)timeZone)
		{
		case eTimeZone.None:
			_dateTime = DateTime.Now;
			_bgMaterial.SetColor("_MultipleBaseColor", Color.white);
			_bgEftMaterial.SetColor("_MultipleBaseColor", Color.white);
			_debugColorR = 255;
			_debugColorG = 255;
			_debugColorB = 255;
			break;
		case eTimeZone.Noon:
			_dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 00, DateTimeKind.Local);
			_bgMaterial.SetColor("_MultipleBaseColor", Color.white);
			_bgEftMaterial.SetColor("_MultipleBaseColor", Color.white);
			_debugColorR = 255;
			_debugColorG = 255;
			_debugColorB = 255;
			break;
		case eTimeZone.Morning:
			_dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 00, DateTimeKind.Local);
			_bgMaterial.SetColor("_MultipleBaseColor", new Color(0.9f, 0.9f, 0.9f));
			_bgEftMaterial.SetColor("_MultipleBaseColor", new Color(0.9f, 0.9f, 0.9f));
			_debugColorR = 255 * 0.9f;
			_debugColorG = 255 * 0.9f;
			_debugColorB = 255 * 0.9f;
			break;
		case eTimeZone.Evening:
			_dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 17, 0, 00, DateTimeKind.Local);
			_bgMaterial.SetColor("_MultipleBaseColor", new Color(0.7f, 0.7f, 0.7f));
			_bgEftMaterial.SetColor("_MultipleBaseColor", new Color(0.7f, 0.7f, 0.7f));
			_debugColorR = 255 * 0.7f;
			_debugColorG = 255 * 0.7f;
			_debugColorB = 255 * 0.7f;
			break;
		case eTimeZone.Night:
			_dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 21, 0, 00, DateTimeKind.Local);
			_bgMaterial.SetColor("_MultipleBaseColor", new Color(0.3f, 0.3f, 0.3f));
			_bgEftMaterial.SetColor("_MultipleBaseColor", new Color(0.3f, 0.3f, 0.3f));
			_debugColorR = 255 * 0.3f;
			_debugColorG = 255 * 0.3f;
			_debugColorB = 255 * 0.3f;
			break;
		case eTimeZone.Dawn:
			_dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 5, 0, 00, DateTimeKind.Local);
			_bgMaterial.SetColor("_MultipleBaseColor", new Color(0.5f, 0.5f, 0.5f, 1.0f));
			_bgEftMaterial.SetColor("_MultipleBaseColor", new Color(0.5f, 0.5f, 0.5f, 1.0f));
			_debugColorR = 255 * 0.5f;
			_debugColorG = 255 * 0.5f;
			_debugColorB = 255 * 0.5f;
			break;
		}
		_timeZone = (eTimeZone)timeZone;
	}

	/// <summary>
	/// 天気設定
	/// </summary>
	public void SetWeather(int weather = -1)
	{
		// With two weather values, -1 toggles: Snow is 1, 1+1=2 reaches the count and wraps to 0.
		if(weather == -1)
		{
			Array enumValues = Enum.GetValues(typeof(eWeather));
			weather = (int)_weather + 1;
			if(weather >= enumValues.Length) weather = 0;
		}
		switch((eWeather)weather)
		{
		case eWeather.MostlySunny:
			_bgEftObj.SetActive(false);
			break;
		// Any value other than MostlySunny shows the snow effect and is stored as given.
		case eWeather.Snow:
		default:
			_bgEftObj.SetActive(true);
			_bgEftImage.sprite = Resources.Load<Sprite>("Texture/Weather/snow");
			break;
		}
		_weather = (eWeather)weather;
	}

	/// <summary>
	/// Sliders sit in rows guiH apart, starting one row below guiY, each with a 200-pixel label to
	/// its right.
	/// </summary>
	private void OnGUI()
	{
		float guiX = Screen.width * 0.2f;
		float guiY = Screen.height * 0.1f;
		float guiW = Screen.width * 0.3f;
		float guiH = Screen.height * 0.08f;
		// Ranges after the /100 below: saturate 0-1, contrast 0-3, hue -10 to 10, _debugBrightness
		// 0-1, luminosity 0-2.
		_saturate = GUI.HorizontalSlider(new Rect(guiX, guiY + guiH * 1, guiW, guiH), _saturate, 0, 100);
		GUI.Label(new Rect(guiX + guiW, guiY + guiH * 1, 200, guiH), "saturate : " + _saturate.ToString());
		_contrast = GUI.HorizontalSlider(new Rect(guiX, guiY + guiH * 2, guiW, guiH), _contrast, 0, 300);
		GUI.Label(new Rect(guiX + guiW, guiY + guiH * 2, 200, guiH), "contrast : " + _contrast.ToString());
		_hue = GUI.HorizontalSlider(new Rect(guiX, guiY + guiH * 3, guiW, guiH), _hue, -1000, 1000);
		GUI.Label(new Rect(guiX + guiW, guiY + guiH * 3, 200, guiH), "hue : " + _hue.ToString());
		// This slider, labelled "saturation", sets _debugBrightness, which goes to the shader as
		// _Brightness.
		_debugBrightness = GUI.HorizontalSlider(new Rect(guiX, guiY + guiH * 4, guiW, guiH), _debugBrightness, 0, 100);
		GUI.Label(new Rect(guiX + guiW, guiY + guiH * 4, 200, guiH), "saturation : " + _debugBrightness.ToString());
		_luminosity = GUI.HorizontalSlider(new Rect(guiX, guiY + guiH * 5, guiW, guiH), _luminosity, 0, 200);
		GUI.Label(new Rect(guiX + guiW, guiY + guiH * 5, 200, guiH), "luminosity : " + _luminosity.ToString());

		// OnGUI can run before Init creates the materials, hence the null check.
		if(_bgMaterial != null && _bgEftMaterial != null)
		{
			// E.g. Night stores 76.5 per channel, and 76.5/255 gives 0.3, the same grey
			// SetTimeZone set.
			_debugColor = new Color(_debugColorR / 255.0f, _debugColorG / 255.0f, _debugColorB / 255.0f);
			_bgMaterial.SetColor("_MultipleBaseColor", _debugColor);
			_bgEftMaterial.SetColor("_MultipleBaseColor", _debugColor);
			_debugAddColor = new Color(_debugAddColorR / 255.0f, _debugAddColorG / 255.0f, _debugAddColorB / 255.0f);
			_bgMaterial.SetColor("_AddColor", _debugAddColor);
			_bgEftMaterial.SetColor("_AddColor", _debugAddColor);

			_bgMaterial.SetFloat("_Brightness", _debugBrightness / 100.0f);
			_bgMaterial.SetFloat("_Bright", _bright / 100.0f);
			_bgMaterial.SetFloat("_Saturate", _saturate / 100.0f);
			_bgMaterial.SetFloat("_Contrast", _contrast / 100.0f);
			_bgMaterial.SetFloat("_Hue", _hue / 100.0f);
			_bgMaterial.SetFloat("_Luminosity", _luminosity / 100.0f);
		}
	}
}
