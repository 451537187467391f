using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using static goDTMFAnalysis;
using Fenvilor.DTMF;

public class ControlModeController : MonoBehaviour
{
	/** ビデオ操作オブジェクト */
	[SerializeField]
	GameObject videoManager;
	/** 時間表示部制御クラス */
	[SerializeField]
	Timeview timeView;
	/** 天候表示部制御クラス */
	[SerializeField]
	WeatherView weatherView;
	/** 運転台部制御クラス */
	[SerializeField]
	CockpitView cockpitView;
	/** レバーハンドル操作部制御クラス */
	[SerializeField]
	LeverHandleView leverView;
	/** 車体照明制御クラス */
	[SerializeField]
	LightView lightView;
	/* スピードメーター表示制御クラス */
	[SerializeField]
	SpeedMeterView meterView;

	[SerializeField]
	Animator driverBtnAnim;

	[SerializeField]
	GameObject movieToggle;

	/** 夢の扉ON時の無効表示切替オブジェクトGameObject（自分以外のオブジェクトは全部入れる） */
	[SerializeField]
	List<GameObject> dreamDoorDisableObj;

	/** コントローラーモード時に不要になるオブジェクトGameObject */
	[SerializeField]
	List<GameObject> modeUIObj;

	/** 車窓イメージ画像UI */
	[SerializeField]
	RawImage image;
	/** 車窓イメージテクスチャ*/
	Texture2D texture;

	/** ControlModelのインスタンス */
	ControlModeModel controlModel;
	/** VIDOMoviePlayerインスタンス */
	MoviePlayView movieView;

	/** ダイアログ表示flag */
	GameObject dialogObj;
	/** プレイした時間 */
	float playTimer = 0;

	/** プレイした時間(制限時間分) */
	float limitPlayTime;

	/** プレイ時間ダイアログフラグ */
	bool isPlayTimeDialog = false;

	/** 変換中ノーテと切り替えできないようにするViewポテンシャル */
	RecordConverDialogView convertView;

	/** 列車スリープ確認 */
	TrainSleepChecker sleepChecker;

	void Awake ()
	{
		// 制限する時間を取得する
		if (PlayerData.Instance.GetPlayTimeAlert () == PlayerData.SwitchSelect.Min10) {
			limitPlayTime = 10;
		}
		if (PlayerData.Instance.GetPlayTimeAlert () == PlayerData.SwitchSelect.Min30) {
			limitPlayTime = 30;
		}

		texture = new Texture2D (1, 1, TextureFormat.RGB24, false);
		image.texture = texture;

		#if UNITY_ANDROID
		if (OSVersion.Version () >= 5) { //android 5.0 or later
			using (AndroidJavaClass jc = new AndroidJavaClass ("jp.co.evnetec.plarailwifi.lib.RecordAlert")) {
				jc.CallStatic ("AlertLoad");
			}
		}
		#endif

		if (PlayerData.Instance.GetWifiConnect() == 0) {
			movieToggle.SetActive (false);
		}
	}

	void Start ()
	{
		controlModel = new ControlModeModel (driverBtnAnim);
		sleepChecker = gameObject.GetComponent<TrainSleepChecker>();
		controlModel.SleepChecker = sleepChecker;
		controlModel.SetInputManagerSleepChecker (sleepChecker);

		// sleepのダイアログ閉じられた時の処理
		controlModel.OnClosedSleepPopup += () => {
			StartCoroutine (ChangeMenuCoroutine ());
		};
		controlModel.StartSleepCheck ();

		// VIDOMoviePlayerにthisを渡して初期化
		movieView = videoManager.GetComponent<MoviePlayView> ();
		movieView.Init (this, controlModel);
		// 時間変更のため、モデルを渡す。
		timeView.Init (controlModel);
		weatherView.Init (controlModel);
		cockpitView.Init (controlModel);
		leverView.Init (controlModel);
		lightView.Init (controlModel);
		meterView.Init (controlModel);

		// 夢扉ボタンを押していない初期状態登録
		controlModel.AddActionDreamDoorStartListener (DreamDoorStartCallback);
		controlModel.AddActionDreamDoorEndListener (DreamDoorEndCallback);

		// 記録ボタン押下イベント.
		controlModel.ActionMovieRecord += OnMovieRecord;

		convertView = GameObject.Find ("RecordConvertDialog").GetComponent<RecordConverDialogView> ();
		convertView.SetVisible (false);

		// UI初期化
		InitControlModeUI();

		// カメラ初期化
		controlModel.CameraInit();

		// 接続開始
		InitConnect();
	}

	void Update ()
	{
		if (isPlayTimeDialog) {
			return;
		}

		// プレイ時間をカウント
		CountPlayingTime ();

		// Modelでアップデート処理
		controlModel.Update ();
	}

	void OnApplicationPause (bool pause)
	{
		controlModel.OnApplicationPause (pause);

		if (pause) {
			return;
		}

		//戻ってきた時
		ConnectStart ();
	}

	/**
	 * コネクト情報の登録
	 */
	void InitConnect ()
	{
		// コントローラーモード
		if (PlayerData.Instance.GetMasconMode () == PlayerData.SwitchSelect.ON) {
			DTMFHelper.Instance.OnTrig +=(ePadCode obj) => {
				Debug.Log ("OnTrig:" + obj.ToString ());
			};
			// コールバック登録
			DTMFHelper.Instance.Ready (() => {
				
			});
			DTMFHelper.Instance.Run ();
		}

		//連続処理
		ConnectStart ();
		StartCoroutine (FadeOutStart ());
	}

	void ConnectStart ()
	{
		Fenvilor.Udp.UdpHelper.Instance.Connect (() => {
			if (controlModel.IsDrivingCamera ()) {
				Fenvilor.Udp.UdpHelper.Instance.SendCmdCameraA ();
			} else {
				Fenvilor.Udp.UdpHelper.Instance.SendCmdCameraB ();
			}

			// 画像受信開始
			Fenvilor.Udp.UdpHelper.Instance.StartRecieve ((obj) => {
				texture.LoadImage (obj);
				texture.Apply();
			}, (ex) => {
				Debug.Log ("Init Recieve Error---------:" + ex);
			});

		}, (ex) => {
			Debug.Log ("Init Connect Error-----------:" + ex);
		});
	}

	/**
	 * ロードスタート処理
	 *
	 * @return IEnumerator
	 */
	IEnumerator FadeOutStart ()
	{
		yield return new WaitForSeconds (0.5f);
		FadeObserver.Instance.FadeIn (FadeInCallback, 0.5f);
	}

	/**
	 * フェードイン処理後処理
	 *
	 */
	void FadeInCallback ()
	{
	}

	/**
	 * 運転台、メーターUIの添付判定処理
	 *
	 */
	void InitControlModeUI ()
	{
		// コントローラーモードの場合に、不要になるViewを消去する
		if (PlayerData.Instance.GetMasconMode () == PlayerData.SwitchSelect.ON) {
			foreach (GameObject item in modeUIObj) {
				item.SetActive (false);
			}
		}
	}

	/**
	 * プレイ時間をカウント処理
	 *
	 */
	void CountPlayingTime ()
	{
		playTimer += Time.deltaTime;

		// プレイしている時間がアラート表示時間を超えているか判定する処理
		CheckPlayingHour();
	}
	
	/**
	 * プレイ時間(アラート時間分)を超えているか判定処理
	 *
	 */
	void CheckPlayingHour ()
	{
		if (PlayerData.Instance.GetPlayTimeAlert () == PlayerData.SwitchSelect.OFF) {
			return;
		}

		// プレイ時間ダイアログを表示する
		if (playTimer >= limitPlayTime * 60) {
			// タイマーリセット
			playTimer = 0;

			// 映像の録画停止
			controlModel.RecMovieStop ();

			// プレイタイマー用ダイアログ表示
			PlayTimerDialog ();
		}
	}

	/**
	 * プレイ時間ダイアログ処理
	 * 
	 * １０分、または３０分プレイした時に、ダイアログを表示する
	 * ＯＫを押した時と、ダイアログの外のエリアに触れた時の処理
	 */
	void PlayTimerDialog()
	{
		isPlayTimeDialog = true;

		// ダイアログ展開の準備（タイトル、テキスト、ボタンのセリフ、コールバック）
		string title = "確認";
		string text = "プレイ時間が" + (int)limitPlayTime + "分を超えました。一度休憩しますか？";
		
		CreateDialog (title, text, ActionPlayTimerDialogCallback);
	}

	void ActionPlayTimerDialogCallback (bool flag)
	{
		if(!flag) {
			Destroy (dialogObj);
			dialogObj = null;

			isPlayTimeDialog = false;

			return;
		}

		// レバー位置を変更
		controlModel.ChangeLeverValue (ControlModeModel.GearValueStop, false);

		// オブジェクトを破棄する
		Destroy (dialogObj);
		dialogObj = null;

		StartCoroutine (ChangeMenuCoroutine ());
	}

	/**
	 * 夢の扉UIコールバックメソッド
	 *
	 */
	void DreamDoorStartCallback ()
	{
		SetDreamDoorUI (false);
	}

	void DreamDoorEndCallback ()
	{
		SetDreamDoorUI (true);
	}

	void SetDreamDoorUI (bool flag) {
		// 夢の扉ON時は影響受けるオブジェクトを全OFFにする
		foreach (GameObject item in dreamDoorDisableObj) {

			// 動画WiFi接続できない場合は動画システム触らない
			if (PlayerData.Instance.GetWifiConnect () == 0 && item.Equals (movieToggle)) {
				continue;
			}

			item.SetActive (flag);
		}

		// 夢の扉UI用djは変更しないのでここで変更検知
		InitControlModeUI ();

		if (flag) {  // 夢の扉画面から戻ってきた表示のときの処理
			controlModel.CheckLightOn ();         //ライトの状態を初期化(点灯しているときは点灯)
			controlModel.TimeDisplayCheckVisible ();
			controlModel.WeatherDisplayCheckVisible ();
		}
	}

	/**
	 * Movie回線停止処理(TimeView用)
	 *
	 */
	public void StopMovie ()
	{
		controlModel.StopMovie ();
	}

	/**
	 * ワープ停止処理
	 *
	 */
	public void StopWarp ()
	{
		controlModel.WarpRemove ();
	}

	/**
	  * レバー、ハンドル座標変更時のスライダーイベント
	  *
	  * @param slider
	  */
	public void OnChangeLeverValue (Slider slider)
	{
		controlModel.ChangeLeverValue ((int)slider.value, true);
	}
	
	public void OnValueChange (Slider slider)
	{
		controlModel.OnTapLever ((int)slider.value);
	}

	/**
	 * カメラボタンを長押しした時
	 *
	 */
	public void OnClickCameraButton ()
	{
		controlModel.OnChangeCamera ();
	}

	/**
	 * カメラボタンのタップ
	 *
	 */
	public void OnTapCameraButton ()
	{
		controlModel.OnTapCamera ();
	}

	/**
	 * 録画ボタン（記録ボタン）タップ時
	 *
	 * @param view クリックしたビュー
	 */
	public void OnDownMovieButton (RecordButtonView view)
	{
		view.OnValueChange ();
		controlModel.OnChangeMovie (view);
	}

	/**
	 * 録画ボタンまたは、停止ボタンのクリック時
	 *
	 * @param view クリックしたビュー
	 */
	public void OnTapMovieButton (RecordButtonView view)
	{
		controlModel.OnTapMovie (view);
	}

	/**
	 * 記録ボタンイベントハンドラ
	 *
	 * コントローラーモード時、サーバーに記録開始連絡を送る
	 */
	void OnMovieRecord ()
	{
		// コントローラーモード
		if (PlayerData.Instance.GetMasconMode () == PlayerData.SwitchSelect.ON) {
			StartCoroutine (RecordStart ());
		}
	}

	IEnumerator RecordStart ()
	{
		yield return new WaitForSeconds (2f);
		DTMFHelper.Instance.Run ();
	}
	
	/**
	  * 警笛ボタンクリック処理
	  *
	  */
	public void OnClickHornButton ()
	{
		// サーバーに送信
		controlModel.SoundHorn ();
	}
	
	/**
	  * 照明ボタンクリック処理
	  *
	  */
	public void OnClickLightButton ()
	{
		controlModel.OnLightChange (true);
	}

	/**
	 * 戻るボタンクリック処理
	 *
	 */
	public void OnTouchBackPanel ()
	{
		controlModel.BackPanelOpen (true);
		CreateDialog ("確認", "メニュー画面に戻りますか？", ActionDialogButtonCallback);
	}
	
	void ActionDialogButtonCallback (bool flag)
	{
		controlModel.SoundClick ();

		// 「閉じる」が押された時
		if (!flag) {
			controlModel.BackPanelOpen (flag);
			Destroy (dialogObj);
			dialogObj = null;
			return;
		}
		
		// 「戻る」が押された時
		ChangeMenu ();
	}

	/**
	 * メニュー画面へ戻る処理
	 *
	 */
	void ChangeMenu ()
	{
		Fenvilor.Udp.UdpHelper.Instance.SendCmdStop (() => {
			Fenvilor.Udp.UdpHelper.Instance.SendCmdTransferStop (() => {
				Fenvilor.Udp.UdpHelper.Instance.Disconnect (null, null);

				StartCoroutine (ChangeMenuCoroutine ());
			});
		});
	}

	IEnumerator ChangeMenuCoroutine ()
	{
		// 映像の録画停止
		controlModel.RecMovieStop ();

		// 列車スリープ中の処理
		sleepChecker.StopSleepCheck ();

			yield return new WaitForSeconds(0.1f);
		
		while (true) {
			if(convertView.IsVisible() == false) {
				break;
			}
			yield return null;
		}
		
		// シーン切り替え
		SceneManager.LoadScene (Scenes.Menu);
	}
	
	/**
	 * ダイアログ表示処理
	 *
	 * @param string タイトル
	 * @param string テキスト
	 * @param Action<bool> OK/キャンセルのリターンハンドラー
	 */
	void CreateDialog (string title, string text, Action<bool> act)
	{
		GameObject dialog = Resources.Load ("Prefabs/TemplatePopupCanvas") as GameObject;
		// 追加
		dialogObj = GameObject.Instantiate (dialog, this.transform.position, Quaternion.identity)as GameObject;
		
		// ポップアップメッセージにわたす
		DialogComponent controller = dialogObj.GetComponent<DialogComponent> ();
		controller.SetDialogTitleText (title);
		controller.SetDialogText (text);
		// クリックイベントハンドラを登録
		controller.ActionDialogClickButtonListener += act;
	}
}
