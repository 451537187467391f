/*
 * Caution screen before motorman mode. The audio source is fetched and the next button is
 * subscribed only in the fade-in callback. A next tap plays the click, waits 0.5 s with clicked
 * blocking repeats, and then fades out. When the fade-out finishes, motorman mode loads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MortormanCautionController : MonoBehaviour {

	/// <summary>
	/// クリック音用
	/// </summary>
	private AudioSource player;

	/// <summary>
	/// ボタンを押したか
	/// </summary>
	private bool clicked;

	[SerializeField]
	private ButtonInScrollRect nextButton;

	void Start () {
		FadeObserver.Instance.FadeIn (FadeInCallback, 0.5f);
	}

	/// <summary>
	/// 次へボタンを押した時
	/// </summary>
	public void OnClickNextButton() {
		if (clicked) {
			return;
		}
		StartCoroutine (WaitClickSE(delegate() {
			FadeObserver.Instance.FadeOut (FadeOutCallback, 0.5f);
		}));
	}

	/// <summary>
	/// ボタンのタップ具合に応じてSEの鳴る間隔を調整
	/// </summary>
	private IEnumerator WaitClickSE(System.Action action) {
		player.Play ();
		clicked = true;
		yield return new WaitForSeconds (0.5f);
		clicked = false;
		action ();
	}

	/// <summary>
	/// 初期化、フェードイン
	/// </summary>
	private void FadeInCallback () {
		player = GetComponent<AudioSource> ();
		nextButton.onClickedSelf += OnClickNextButton;
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	private void FadeOutCallback() {
		SceneManager.LoadScene(Scenes.MortormanMode);
	}
}
