/*
 * Runs the options screen shown before control mode. It loads option values from a
 * ControlModeOptionModel into six toggle groups, and each toggle change plays a click and is
 * forwarded to the model. The model is saved before leaving for another scene. Starting the game
 * saves, then checks the Wi-Fi connection behind an indicator and branches on the returned status.
 * An SSID change goes through WiFiManager and ends in an Android guidance dialog or an error
 * dialog. Many paths end in GotoNextScene, which fades out and then picks the next scene from the
 * mascon option.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fenvilor.WiFi;

public class ControlModeOptionController : MonoBehaviour {

	#region Member

	/// <summary>
	/// マスコンオプショントグル
	/// </summary>
	[SerializeField]
	private ToggleGroupObserver useMasconOption;

	/// <summary>
	/// 時間変更オプショントグル
	/// </summary>
	[SerializeField]
	private ToggleGroupObserver timeChangeOption;

	/// <summary>
	/// 天気変更オプショントグル
	/// </summary>
	[SerializeField]
	private ToggleGroupObserver weatherChangeOption;

	/// <summary>
	/// 夢の扉描画オプショントグル
	/// </summary>
	[SerializeField]
	private ToggleGroupObserver dreamDoorOption;
	/// <summary>
	/// 進行状況表記オプション
	/// </summary>
	[SerializeField]
	private ToggleGroupObserver drivingSheetOption;

	[SerializeField]
	private ToggleGroupObserver playTimeNotifyOption;

	/// <summary>
	/// ネットワーク関係ポップアップ
	/// </summary>
	[SerializeField]
	private ChangeSSIDPopup changeSSIDPopup;

	[SerializeField]
	private RecomendSSIDChangePopup recomendSSIDPopup;

	[SerializeField]
	private CautionBeforeSSIDPopup cautionBeforePopup;

	[SerializeField]
	private CautionAfterSSIDPopup cautionAfterPopup;
		
	/// <summary>
	/// モデル
	/// </summary>
	private ControlModeOptionModel model;

	/// <summary>
	/// クリック音用
	/// </summary>
	private AudioSource clickSe;

	[SerializeField]
	private GameObject indicatorBackground;

	/// <summary>
	/// The WiFiData from the last connection check. It is kept here so that ChangeSSID can edit and
	/// resend it after the user has typed a new name.
	/// </summary>
	private WiFiData wifiData;

	#endregion Member


	#region implements UnityEngine

	/// <summary>
	/// The model and all popup events are wired in Awake, so they exist before Start reads model
	/// values and before any popup can be shown.
	/// </summary>
	void Awake() {
		model = new ControlModeOptionModel ();
		// The model can raise OnStartGame, which runs the same save-and-check-Wi-Fi path as the
		// start button.
		model.OnStartGame += OnClickGameStart;
		model.OnMovieNotExist += OnMovieNotExist;
		model.OnStartAppOption += StartAppOption;
		model.OnReturnDreamDoorOption += OnReturnDreamDoorOption;
		clickSe = GetComponent<AudioSource> ();
		changeSSIDPopup.OnEndInput += ChangeSSID;
		changeSSIDPopup.OnCancel += CancelChangeSSID;
		recomendSSIDPopup.ActionCancel += CancelSSIDPopup;
		recomendSSIDPopup.ActionChange += ChangeRecomendSSID;
		recomendSSIDPopup.ActionNoChange += NoChangeRecomendSSID;
		cautionBeforePopup.ActionCancel += CancelSSIDPopup;
		cautionBeforePopup.ActionGoNext += GotoNextScene;
		cautionAfterPopup.ActionCancel += CancelSSIDPopup;
		cautionAfterPopup.ActionOpenWifi += OpenWifiSetting;
		// The WifiConnect switch is set to 1 each time this screen wakes. Only the decline branch
		// in CheckWifi sets it back to 0.
		PlayerData.Instance.SetSwitch(PlayerData.WifiConnect, 1);
	}

	/// <summary>
	/// Each toggle gets its change handler and then receives its saved value from the model.
	/// </summary>
	void Start() {
		useMasconOption.OnToggleChanged += OnChangedMasconOption;
		useMasconOption.SetToggleOn (model.MasconOption);
		timeChangeOption.OnToggleChanged += OnChangedTimeChangeOption;
		timeChangeOption.SetToggleOn (model.TimeChangeOption);
		weatherChangeOption.OnToggleChanged += OnChangedWeatherChangeOption;
		weatherChangeOption.SetToggleOn (model.WeatherChangeOption);
		dreamDoorOption.OnToggleChanged += OnChangedDreamDoorOption;
		dreamDoorOption.SetToggleOn (model.DreamDoorOption);
		playTimeNotifyOption.OnToggleChanged += OnChangedPlayTimeNotifyOption;
		playTimeNotifyOption.SetToggleOn (model.PlayTimeNotifyOption);
		drivingSheetOption.OnToggleChanged += OnChangedDrivingSheetOption;
		drivingSheetOption.SetToggleOn (model.DrivingSheetOption);
	}

	#endregion implements UnityEngine


	#region implements

	#region オーバーライド

	/// <summary>
	/// 戻るボタンが押されました。
	/// </summary>
	public void OnClickBack() {
		// Saving first keeps option changes that were made on this screen when it returns to the
		// menu.
		model.Save ();
		clickSe.Play ();
		SceneManager.LoadScene(Scenes.Menu);
	}

	/// <summary>
	/// マスコンオプショントグルが切り替わりました。
	/// </summary>
	/// <param name="value">オプション数値(0|1)</param>
	private void OnChangedMasconOption(int value) {
		clickSe.Play ();
		model.OnChangedMasconOption (value);
	}

	/// <summary>
	/// 時間変更オプショントグルが切り替わりました。
	/// </summary>
	/// <param name="value">オプション数値(0|1)</param>
	private void OnChangedTimeChangeOption(int value) {
		clickSe.Play ();
		model.OnChangedTimeChangeOption (value);
	}

	/// <summary>
	/// 天気変更オプショントグルが切り替わりました。
	/// </summary>
	/// <param name="value">オプション数値(0|1)</param>
	private void OnChangedWeatherChangeOption(int value) {
		clickSe.Play ();
		model.OnChangedWeatherChangeOption (value);
	}

	/// <summary>
	/// 夢の扉描画オプショントグルを切り替わりました。
	/// </summary>
	/// <param name="value">オプション数値(0|1)</param>
	private void OnChangedDreamDoorOption(int value) {
		clickSe.Play ();
		model.OnChangedDreamDoorOption (value);
	}

	private void OnChangedPlayTimeNotifyOption(int value) {
		clickSe.Play ();
		model.OnChangedPlayTimeNotifyOption (value);
	}

	/// <summary>
	/// 進行状況表記オプショントグルが切り替わりました。
	/// </summary>
	/// <param name="value">オプション数値(0|1)</param>
	private void OnChangedDrivingSheetOption(int value) {
		clickSe.Play ();
		model.OnChangedDrivingSheetOption (value);
	}

	/// <summary>
	/// スタートボタンが押されました。
	/// </summary>
	public void OnClickGameStart() {
		// The save happens before the asynchronous Wi-Fi check, so options are stored whichever
		// branch the check takes.
		model.Save ();
		clickSe.Play ();
		CheckWifi ();
	}

	/// <summary>
	/// A mascon option of 0 goes through the mascon caution scene first. Any other value, for
	/// example 1, loads control mode directly.
	/// </summary>
	private void FadeOutCallback () {
		if (model.MasconOption == 0) {
			SceneManager.LoadScene(Scenes.MasconCaution);
		}
		else {
			SceneManager.LoadScene (Scenes.ControlMode);
		}
	}

	/// <summary>
	/// The BGM stops before the 0.5 s fade, and FadeOutCallback chooses the scene once the fade
	/// ends. This method is reached from a connected device, the offline choice, the caution
	/// popups, error dialogs and the Android dialog.
	/// </summary>
	private void GotoNextScene () {
		BgmManager.Instance.Stop ();
		FadeObserver.Instance.FadeOut (FadeOutCallback, 0.5f);
		
	}

	/// <summary>
	/// インジケーターを表示します。
	/// </summary>
	/// <param name="useBg">背景を使用するか</param> 
	private void ShowIndicator(bool useBg = true) {
		// Passing false shows the spinner without its background. Both callers here use the
		// default of true.
		indicatorBackground.SetActive (useBg);
		IndicatorManager.Instance.Start ();
	}

	private void DismissIndicator() {
		indicatorBackground.SetActive (false);
		IndicatorManager.Instance.Stop();
	}

	/// <summary>
	/// Wifiが接続されているか確認し、されていなければSSID変更ポップアップを表示します。
	/// </summary>
	private void CheckWifi() {
		// The indicator covers the screen during the asynchronous check. Every status first
		// dismisses it. For ConnectInterruption nothing else happens, so the user stays on this
		// screen.
		ShowIndicator ();
		WiFiManager.Instance.CheckWiFiConnect (delegate(WiFiManager.WiFiStatus status, WiFiData data) {
			DismissIndicator ();
			Debug.Log("返ってきたステータス---------:" + status);
			switch (status) {
			// NotConnected and ConnectedInternet get the same dialog. Its first callback only
			// opens device settings. Its second sets WifiConnect to 0 and continues to the next
			// scene.
			case WiFiManager.WiFiStatus.NotConnected:
			case WiFiManager.WiFiStatus.ConnectedInternet:
				DialogComponent.Show("WiFi", "プラレールに接続されていません。端末設定を開きますか？",
					() => {
						OpenSettingAppHelper.Open();
					},
					() => {
						PlayerData.Instance.SetSwitch(PlayerData.WifiConnect, 0);
						GotoNextScene();
					});
				break;
			case WiFiManager.WiFiStatus.ConnectedDevice:
				GotoNextScene ();
				break;
			case WiFiManager.WiFiStatus.NeedChangeSSID:
				// The returned data is passed on so that the SSID popup can be prefilled with the
				// current name.
				ShowChangeSSIDDialog (data);
				break;
			case WiFiManager.WiFiStatus.ConnectInterruption:
				break;
			}
		});
	}


	/// <summary>
	/// The data is stored so that ChangeRecomendSSID can open the SSID dialog with it if the user
	/// chooses to change.
	/// </summary>
	private void ShowRecomendSSIDPopup(WiFiData data) {
		wifiData = data;
		recomendSSIDPopup.gameObject.SetActive (true);
	}

	private void ChangeRecomendSSID() {
		recomendSSIDPopup.gameObject.SetActive (false);
		ShowChangeSSIDDialog (wifiData);
	}

	/// <summary>
	/// Declining the recommendation moves to the caution-before popup, whose go-next action
	/// continues to the next scene.
	/// </summary>
	private void NoChangeRecomendSSID() {
		recomendSSIDPopup.gameObject.SetActive (false);
		cautionBeforePopup.gameObject.SetActive (true);
	}

		
	private void ShowCautionAfterSSIDPopup()
	{
		changeSSIDPopup.gameObject.SetActive (false);
		cautionAfterPopup.gameObject.SetActive (true);
	}

	private void OpenWifiSetting() {
		OpenSettingAppHelper.Open ();
		GotoNextScene ();
	}

	/// <summary>
	/// One cancel handler serves three popups. Each popup passes its own GameObject, so this closes
	/// whichever popup raised it.
	/// </summary>
	private void CancelSSIDPopup(GameObject obj) {
		obj.SetActive (false);
	}

	/// <summary>
	/// This sets wifiData, which ChangeSSID requires. ChangeSSID writes into that object without
	/// checking it.
	/// </summary>
	private void ShowChangeSSIDDialog(WiFiData data) {
		wifiData = data;
		changeSSIDPopup.gameObject.SetActive (true);
		changeSSIDPopup.Ssid = data.ssid;
	}

	private void ChangeSSID(string ssid) {
		ShowIndicator ();
		// The typed name is written into the stored WiFiData, and that same object is sent to
		// WiFiManager.
		wifiData.ssid = ssid;
		// Both the success callback and the failure callback dismiss the indicator before they
		// show the next UI.
		WiFiManager.Instance.ChangeSSID (wifiData, 
			delegate() {
				DismissIndicator ();
				OnAndroidSSIDChange ();
			}, 
			delegate(WiFiManager.ErrorCode errorCode) {
				DismissIndicator ();
				ChangeSSIDError (errorCode);
			}
		);
	}

	private void CancelChangeSSID() {
		changeSSIDPopup.gameObject.SetActive (false);
	}

	/// <summary>
	/// Validation errors (too long, empty, bad characters, unchanged) show a message with an empty
	/// callback, so the SSID popup stays open for another try. TimeOut appends a power-cycle
	/// instruction, shrinks the font to 27 for the longer text, then opens settings and moves on.
	/// Any other code shows only the instruction and then moves on the same way.
	/// </summary>
	private void ChangeSSIDError(WiFiManager.ErrorCode code) {
		DialogComponent dialog;
		switch (code) {
		case WiFiManager.ErrorCode.SSIDLengthOver:
		case WiFiManager.ErrorCode.SSIDEmpty:
		case WiFiManager.ErrorCode.SSIDNotUsageCharacter:
		case WiFiManager.ErrorCode.SSIDNotChanged:
			dialog = DialogComponent.Show("エラー", WiFiManager.Instance.GetErrorMessage(code), () => { 
			});
			break;
		case WiFiManager.ErrorCode.TimeOut:
			dialog = DialogComponent.Show("エラー", 
				WiFiManager.Instance.GetErrorMessage(code) + "\n" + "車両本体の電源を入れなおして端末設定から接続を確認してください。" , () => {
					OpenSettingAppHelper.Open();
					GotoNextScene();
				});
			dialog.SetDialogTextFontSize(27);
			break;
		default:
			dialog = DialogComponent.Show("エラー", "車両本体の電源を入れなおして端末設定から接続を確認してください。", () => {
				OpenSettingAppHelper.Open();
				GotoNextScene();
			});
			break;
		}
	}


	/// <summary>
	/// A dialog is built from a prefab. Its listener plays the click, passes the yes/no choice to
	/// the model, and destroys its own instance.
	/// </summary>
	private void OnMovieNotExist() {
		GameObject dialog = (GameObject)Resources.Load ("Prefabs/TemplatePopupCanvas");
		dialog = Instantiate(dialog) as GameObject;
		DialogComponent dialogComponent = dialog.GetComponent<DialogComponent> ();
		dialogComponent.SetDialogTitleText ("夢の扉");
		dialogComponent.SetDialogText ("アプリ設定から動画をダウンロードできます。アプリ設定を開きますか？");
		dialogComponent.ActionDialogClickButtonListener += delegate(bool flag) {
			clickSe.Play();
			model.OnClickDialogButton(flag);
			Destroy(dialog);
		};
	}


	/// <summary>
	/// The SSID popup is closed first. An affirmative answer opens settings and continues. A
	/// negative answer only destroys the dialog and leaves the user on this screen.
	/// </summary>
	private void OnAndroidSSIDChange() {

		changeSSIDPopup.gameObject.SetActive (false);
		GameObject dialog = (GameObject)Resources.Load ("Prefabs/SSID_AndroidPopupCanvas");
		dialog = Instantiate(dialog) as GameObject;
		DialogComponent dialogComponent = dialog.GetComponent<DialogComponent> ();

		dialogComponent.ActionDialogClickButtonListener += delegate(bool flag) {
			clickSe.Play();
			if (flag) {
				OpenSettingAppHelper.Open ();
				GotoNextScene ();
			}
			Destroy(dialog);
		};
	}

	/// <summary>
	/// アプリ設定画面を開きます。
	/// </summary>
	private void StartAppOption() {
		// Options are saved before the app options scene replaces this one.
		model.Save ();
		SceneManager.LoadScene(Scenes.AppOption);
	}

	/// <summary>
	/// AppOptionからBackで返ってきた時の、夢の扉オプションの値を渡す
	/// </summary>
	/// <param name="value">返ってくる値</param>
	private void OnReturnDreamDoorOption(int value) {
		// Only the toggle display is updated here; nothing is written to the model.
		dreamDoorOption.SetToggleOn (value);
	}

	#endregion

	#endregion implements
}
