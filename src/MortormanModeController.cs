/*
 * Wires the lever, speed meter and light views to one MortormanModeModel created in Start, and
 * advances that model every frame. UI input from the lever slider, light and horn is forwarded to
 * it. Touching the back panel opens a yes/no dialog built from a prefab. dialogObj keeps that
 * instance so that either answer can destroy it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MortormanModeController : MonoBehaviour {

	[SerializeField]
	private LeverHandleView leverview;

	[SerializeField]
	private SpeedMeterView meterView;

	[SerializeField]
	private LightView lightview;

	/// <summary>
	/// コックピット
	/// </summary>
	[SerializeField]
	private GameObject cockpit;

	private GameObject dialogObj;

	/// <summary>
	/// 機関手のモデル
	/// </summary>
	private MortormanModeModel model;

	/// <summary>
	/// The model is created here, so AddListenerGearChange and the input handlers need Start to
	/// have run first.
	/// </summary>
	void Start () {
		model = new MortormanModeModel ();
		leverview.Init (model);
		meterView.Init (model);
		lightview.Init (model);
	}

	void Update () {
		model.Update ();
	}


	/// <summary>
	/// 演出開始
	/// </summary>
	public void Init()
	{
		cockpit.SetActive (true);
	}

	/// <summary>
	/// ノッチスライダー変更時
	/// </summary>
	public void AddListenerGearChange(System.Action<int> action) {
		model.ActionLeverChange += action;
	}

	public void OnChangeLeverValue(Slider slider) {
		// The slider value is truncated to an int, for example 2.7 becomes 2.
		model.ChangeLeverValue ((int)slider.value);
	}

	public void OnChangeLight() {
		model.ChangeLight ();
	}

	/// <summary>
	/// ホーンを鳴らす
	/// </summary>
	public void OnClickHornButton() {
		model.SoundHorn ();
	}

	/// <summary>
	/// 右端メニューを開く
	/// </summary>
	public void OnTouchBackPanel() {
		model.BackPanelOpen (true);
		CreateDialog("確認", "メニュー画面に戻りますか？",  ActionDialogButtonCallback);
	}

	/// <summary>
	/// 戻るダイアログの「YES」、「NO」をタップした時
	/// </summary>
	/// <param name="flag">falseでNO</param>
	private void ActionDialogButtonCallback (bool flag) {
		// No closes the back panel and destroys the dialog. Yes destroys it, waits 0.1 s in
		// ChangeMenu, then loads the menu.
		model.SoundClick ();
		if (!flag) {
			model.BackPanelOpen (flag);
			Destroy (dialogObj);
			dialogObj = null;
			return;
		}
		StartCoroutine (ChangeMenu ());
	}

	/// <summary>
	/// 処理を消して、少し待つ。
	/// </summary>
	private System.Collections.IEnumerator ChangeMenu () {
		Destroy (dialogObj);
		dialogObj = null;
		yield return new WaitForSeconds (0.1f);
		SceneManager.LoadScene (Scenes.Menu);
	}

	private void CreateDialog(string title, string text, System.Action<bool> act){
		GameObject dialog = (GameObject)Resources.Load ("Prefabs/TemplatePopupCanvas");
		// The dialog is instantiated at this object's position, and dialogObj records it for
		// ActionDialogButtonCallback.
		dialogObj = Instantiate(dialog, transform.position, Quaternion.identity) as GameObject;
		DialogComponent dialogComponent = dialogObj.GetComponent<DialogComponent> ();
		dialogComponent.SetDialogTitleText (title);
		dialogComponent.SetDialogText (text);
		dialogComponent.ActionDialogClickButtonListener += act;
	}



}
