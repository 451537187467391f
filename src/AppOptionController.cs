/**
 * 設定画面のコントローラー
 *
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using Fenvilor.WiFi;

/// <summary>
/// Every button handler shares one clicked flag: ClickSeWait sets it for 0.5 s after the click
/// sound, and the other handlers return early while it is set. Each WiFi check shows the busy
/// indicator before calling WiFiManager, and its result callback dismisses it.
/// </summary>
public class AppOptionController : MonoBehaviour
{
	/** BGM */
	[SerializeField]
	AudioSource bgm;
	/** クリック音AudioSource */
	AudioSource clickSe;
	/** 飲酒運転ビハインドコントローラー */
	[SerializeField]
	ToggleGroupObserver drunkMeasuresOption;
	/** ダウンローダー */
	[SerializeField]
	DownLoadManager dlmanager;
	/** SSIDにーpoupコントローラ */
	[SerializeField]
	ChangeSSIDPopup changeSSIDPopup;
	/** インジケーター画像 */
	[SerializeField]
	GameObject indicatorBackground;
	/** SSIDテキスト */
	[SerializeField]
	Text ssidText;

	/** 設定モデル */
	AppOptionModel model;
	/** WiFi情報 */
	WiFiData wifiData;

	/** クリック制御用flag */
	bool clicked = false;

	void Awake ()
	{
		// 設定データのモデルを作成
		model = new AppOptionModel ();

		// Only the first scene to register an audio source keeps it; when the manager already
		// holds one, this scene's own AudioSource component is destroyed, so no second track is
		// started.
		if (!BgmManager.Instance.HaveAudioSource ()) {
			// BGM再生中でなければ、BGMマネージャーに登録して再生
			BgmManager.Instance.SetAudioSource (bgm);
			BgmManager.Instance.Play ();
		} else {
			// すでに再生中なら、このゲームオブジェクトを破棄
			GameObject.Destroy (bgm);
		}

		// クリック音を設定
		clickSe = gameObject.GetComponent<AudioSource> ();

		// エンドイベントハンドラを設定
		changeSSIDPopup.OnEndInput += ChangeSSID;
		// キャンセルイベントハンドラを設定
		changeSSIDPopup.OnCancel += CancelChangeSSID;
	}

	void Start ()
	{		
		// 飲酒運転コンストローラーのselectイベントハンドラを登録
		drunkMeasuresOption.OnToggleChanged += OnChangedDrunkMeasuresOption;
		// インスタンスにセットされた飲酒運転設定をコントローラーの初期選択肢に設定
		drunkMeasuresOption.SetToggleOn (model.DrunkMeasures);
		// ダウロードエンド時のイベントハンドラを登録
		dlmanager.ActionDLFlowFinish += MovieDownLoadFinish;

		// 仮にセットされているSSIDをセット
		SetSSIDText (WiFiManager.Instance.SavedSSID);

		// インジケーターの表示
		ShowIndicator ();

		// SSID変更状態の確認開始
		WiFiManager.Instance.CheckWiFiConnect (
			(status, data) => {
				// インジケーター破棄
				DismissIndicator ();

				// ステータスに合わせてエラー処理
				// handled status.
				switch (status) {
				// Only ConnectedDevice and NeedChangeSSID go on to overwrite SavedSSID and the
				// label; any other status keeps the saved SSID that Start set just above.
				case WiFiManager.WiFiStatus.ConnectedDevice:
				case WiFiManager.WiFiStatus.NeedChangeSSID:
					break;
				default:
					return;
				}

				// 保存用SSID（ローカル）保存
				WiFiManager.Instance.SavedSSID = data.ssid;

				// インターネット確認画面更新
				SetSSIDText (WiFiManager.Instance.SavedSSID);
			}
		);
	}

	void Update ()
	{
		// The model is created with new in Awake, so its per-frame work runs only through this
		// call.
		model.Update ();
	}

	/**
	 * 戻るボタンクリック処理
	 *
	 */
	public void OnClickBack ()
	{
		// This handler is blocked while a delayed ClickSeWait action is pending, but it does not
		// set the flag, so the sound starts and the Menu scene loads in the same call.
		if (clicked) {
			return;
		}

		// クリック音を再生
		clickSe.Play ();

		// メニュー画面に戻る
		SceneManager.LoadScene (Scenes.Menu);
	}

	/**
	 * 最新情報ボタンクリック処理
	 *
	 */
	public void OnClickNewInfo ()
	{
		StartCoroutine (ClickSeWait (NewInfo));
	}

	/**
	 * 新着情報ページへのアクセス
	 *
	 */
	void NewInfo ()
	{
		URLViewHelper.InfoURLOpen ();
	}


	/**
	 * WiFiボタンクリック処理
	 *
	 */
	public void OnClickWiFi ()
	{
		StartCoroutine (ClickSeWait (OpenWifiSetting));
	}
	
	/**
	 * WiFi設定エリア表示
	 */
	void OpenWifiSetting ()
	{
		OpenSettingAppHelper.Open ();
	}

	/**
	 * クリック音再生
	 *
	 */
	IEnumerator ClickSeWait (Action callback)
	{
		// A tap during the 0.5 s wait ends here, so rapid double taps run the callback once.
		if (clicked) {
			yield break;
		}

		clickSe.Play ();
		clicked = true;

		yield return new WaitForSeconds (0.5f);

		// The flag is cleared before the callback runs, so the callback is not blocked from
		// starting another delayed action.
		clicked = false;
		if (callback != null) {
			callback ();
		}
	}

	/**
	 * ユーザー規約ボタンクリック処理
	 *
	 */
	public void OnClickAgreement ()
	{
		// These link handlers respect the shared flag but play no click sound and open their page
		// at once.
		if (clicked) {
			return;
		}
		
		URLViewHelper.TermsURLOpen ();
	}

	/**
	 * プライバシーポリシーボタンクリック処理
	 *
	 */
	public void OnClickPrivasy ()
	{
		if (clicked) {
			return;
		}

		URLViewHelper.PolicyURLOpen ();
	}

	/**
	 * おもちゃサポートボタンクリック処理
	 *
	 */
	public void OnClickSupportToy ()
	{
		if (clicked) {
			return;
		}
		
		URLViewHelper.SupportToyPageOpen ();
	}

	/**
	 * アプリサポートボタンクリック処理
	 *
	 */
	public void OnClickSupportApp ()
	{
		if (clicked) {
			return;
		}

		URLViewHelper.SupportAppPageOpen ();
	}

	/**
	 * SSIDボタンクリック処理
	 *
	 */
	public void OnClickSSID ()
	{
		if (clicked) {
			return;
		}

		// Unlike the delayed handlers, the sound plays and the connection check starts
		// immediately.
		clickSe.Play ();

		// SSID確認
		CheckSSID ();
	}

	/**
	 * SSIDの確認処理
	 *
	 */
	void CheckSSID ()
	{
		// インジケーターの表示
		ShowIndicator ();
		
		// SSID接続確認
		WiFiManager.Instance.CheckWiFiConnect (
			(status, data) => {
				// インジケーター破棄
				DismissIndicator ();

				// ステータスに合わせてエラー処理
				switch (status) {
				// These statuses get a dialog offering the device settings: yes opens them, and no
				// does nothing.
				case WiFiManager.WiFiStatus.NotConnected:
				case WiFiManager.WiFiStatus.ConnectedInternet:
					// インターネット接続のSSIDが接続されている場合
					// ------------------
					// プラレールに接続されていません。
					// 端末設定を開きますか？
					// ------------------
					// [プラレール接続設定画面]
					DialogComponent.Show ("WiFi",
						"プラレールに接続されていません。端末設定を開きますか？",
						() => {
							// yes
							// toy接続用設定を開く
							OpenSettingAppHelper.Open ();
						}, () => {
							// no
						}
					);
					break;
				case WiFiManager.WiFiStatus.ConnectedDevice:
				case WiFiManager.WiFiStatus.NeedChangeSSID:
					// SSID変更ポップアップを表示
					ShowChangeSSIDPopup (data);
					break;
				// An interruption, like any status not listed, shows nothing, because the
				// indicator was already dismissed above.
				case WiFiManager.WiFiStatus.ConnectInterruption:
					break;
				}
			}
		);
	}

	/**
	 * SSIDポップアップ表示処理
	 *
	 * @param WiFiData wifiData
	 */
	void ShowChangeSSIDPopup (WiFiData data)
	{
		// wifiData保存
		this.wifiData = data;
		// ポップアップ表示
		changeSSIDPopup.gameObject.SetActive (true);
		// SSID表示部分に現在のWifi名を渡す
		changeSSIDPopup.Ssid = data.ssid;
	}

	/**
	 * SSIDポップアップ決定処理
	 *
	 * @return string ssid
	 */
	void ChangeSSID (string ssid)
	{
		// 保存したwifiDataのssidに入力ssidを渡す
		wifiData.ssid = ssid;

		// 入力したSSID情報の確認
		WiFiManager.Instance.ChangeSSID (wifiData, 
			() => {
				// 端末のwifi情報変更
				SetSSIDText (WiFiManager.Instance.SavedSSID);

				// インジケーター破棄
				DismissIndicator ();

				// WiFIデバイスのSSIDが切り替わったら完了のダイアログ表示
				OnSSIDChangePopup ();
			}, 
			(errorCode) => {
				// インジケーター破棄
				DismissIndicator ();

				// エラー処理
				ChangeSSIDError (errorCode);
			}
		);
	}

	/**
	 * SSIDポップアップキャンセル処理
	 *
	 */
	void CancelChangeSSID ()
	{
		// This only hides the popup; the wifiData kept by ShowChangeSSIDPopup stays until the next
		// popup replaces it.
		changeSSIDPopup.gameObject.SetActive (false);
	}

	/**
	 * インジケーターの表示
	 *
	 */
	void ShowIndicator ()
	{
		// 背景
		indicatorBackground.SetActive (true);
		// インジケーター表示
		IndicatorManager.Instance.Start ();
	}

	/**
	 * インジケーターを破棄
	 *
	 */
	void DismissIndicator ()
	{
		// 背景
		indicatorBackground.SetActive (false);
		// インジケーター停止
		IndicatorManager.Instance.Stop ();
	}


	/**
	 * SSID情報変更エラー時の処理
	 *
	 * @param WiFiManager.ErrorCode code
	 */
	void ChangeSSIDError (WiFiManager.ErrorCode code)
	{
		// Input errors (too long, empty, bad characters, unchanged) show the manager's message and
		// leave the popup open for another try. The other branches close the popup and open the
		// device settings once the dialog is acknowledged.
		switch (code) {
		case WiFiManager.ErrorCode.SSIDLengthOver:
		case WiFiManager.ErrorCode.SSIDEmpty:
		case WiFiManager.ErrorCode.SSIDNotUsageCharacter:
		case WiFiManager.ErrorCode.SSIDNotChanged:
			DialogComponent.Show ("エラー", WiFiManager.Instance.GetErrorMessage (code),
				() => {
			});
			break;
		// A timeout adds the power-cycle instruction to the manager's message; any other code
		// shows only that instruction.
		case WiFiManager.ErrorCode.TimeOut:
			DialogComponent.Show ("エラー", WiFiManager.Instance.GetErrorMessage (code) 
				+ "\n車両本体の電源を入れなおして端末設定から接続を確認してください。",
				() => {
					// 端末設定を開く
					OpenSettingAppHelper.Open ();
					// ポップアップクローズ
					changeSSIDPopup.gameObject.SetActive (false);
			});
			break;
		default:
			DialogComponent.Show ("エラー", 
				"車両本体の電源を入れなおして端末設定から接続を確認してください。",
				() => {
					// 端末設定を開く
					OpenSettingAppHelper.Open ();
					// ポップアップクローズ
					changeSSIDPopup.gameObject.SetActive (false);
			});
			break;
		}
	}

	/**
	 * 夢扉ボタンクリック処理
	 *
	 */
	public void OnClickDreamDoor ()
	{
		if (clicked) {
			return;
		}

		// インジケーターの表示
		ShowIndicator ();

		// クリック音を再生
		clickSe.Play ();
		// The indicator shown here stays up until dlmanager raises ActionDLFlowFinish, which Start
		// routes to MovieDownLoadFinish.
		dlmanager.DownloadStart ();

		// モデルでの処理
		model.OnClickDreamDoor ();
	}
	
	/**
	 * 飲酒運転対策スイッチ切り替え
	 *
	 */
	void OnChangedDrunkMeasuresOption (int value)
	{
		// オンオフ処理
		clickSe.Play ();
		// The selected index from the toggle group goes straight to the model; Start seeded the
		// group from model.DrunkMeasures.
		model.OnChangedDrunkMeasuresOption (value);
	}
	
	/**
	 * ダウンロード処理終了時
	 *
	 */
	void MovieDownLoadFinish ()
	{
		// インジケーターを破棄
		DismissIndicator ();

		clickSe.Play ();
	}


	/**
	 * 端末のSSIDセット処理
	 */
	void SetSSIDText (string ssid)
	{
		// This wraps the SSID in bold rich-text tags. A null SSID gives an empty bold pair, since
		// string concatenation treats null as empty.
		ssidText.text = "<b>" + ssid + "</b>";
	}
	
	/**
	 * SSID変更完了通知
	 *
	 */
	void OnSSIDChangePopup ()
	{
		// ポップアップクローズ
		changeSSIDPopup.gameObject.SetActive (false);

		// The completion notice is a separate prefab instance. Its button handler plays the click
		// sound, opens the device settings only when the result is true, and destroys the instance
		// either way.
		GameObject dialog = Resources.Load ("Prefabs/SSID_AndroidPopupCanvas") as GameObject;
		// 追加
		dialog = GameObject.Instantiate (dialog) as GameObject;
		// ポップアップメッセージにわたす
		DialogComponent controller = dialog.GetComponent<DialogComponent> ();
		// クリックイベントハンドラを登録
		controller.ActionDialogClickButtonListener += (bool obj) => {
			// クリック音を再生
			clickSe.Play ();

			if (obj) {
				// 端末のwifi設定を開く
				OpenSettingAppHelper.Open ();
			}

			// ポップアップを削除
			GameObject.Destroy (dialog);
		};
	}
}
