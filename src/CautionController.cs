/**
 * 注意画面
 *
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

public class CautionController : MonoBehaviour
{
	/** クリック音を再生するAudioSource */
	AudioSource player;
	/** クリック制御用flag */
	bool clicked = false;

	[SerializeField]
	ButtonInScrollRect nextButton;
	[SerializeField]
	ButtonInScrollRect webButton;

	void Awake ()
	{
		
	}

	void Start ()
	{
		// フェードインスタート
		FadeObserver.Instance.FadeIn (FadeInCallback, 0.5f);
		
		// BGMが再生中ではない場合は、再生を開始
		if (!BgmManager.Instance.IsPlaying ()) {
			BgmManager.Instance.Play ();
		}
	}

	/**
	 * 確認してすすむボタン押下時
	 *
	 */
	public void OnClickNext ()
	{
		if (clicked) {
			return;
		}
		StartCoroutine (WaitClickSE (() => {
			// fade out
			FadeObserver.Instance.FadeOut (FadeOutCallback, 0.5f);
		}));
	}

	/**
	 * 新着情報ページボタン押下時
	 *
	 */
	public void OnClickWeb ()
	{
		if (clicked) {
			return;
		}
		StartCoroutine (WaitClickSE (() => {
			URLViewHelper.InfoURLOpen ();
		}));
	}

	/// <summary>
	/// This sets clicked for 0.5 s so OnClickNext and OnClickWeb ignore repeat taps, then clears
	/// the flag before running the action once.
	/// </summary>
	IEnumerator WaitClickSE (Action action)
	{
		player.Play ();
		clicked = true;
		
		yield return new WaitForSeconds (0.5f);
		
		clicked = false;
		
		action ();
	}

	/// <summary>
	/// This runs when the 0.5 s fade-out started by OnClickNext completes.
	/// </summary>
	void FadeOutCallback ()
	{
		// シーン切り替え
		SceneManager.LoadScene (Scenes.ControlMode);
	}

	/// <summary>
	/// The tap sound source and the scroll-rect button handlers are set only here, after fade-in
	/// ends, so WaitClickSE's player.Play depends on this callback having run first.
	/// </summary>
	void FadeInCallback ()
	{
		// タップ音の取得
		player = gameObject.GetComponent<AudioSource> ();

		// lnkスクロールバー付きボタン
		nextButton.onClickedSelf += OnClickNext;
		webButton.onClickedSelf += OnClickWeb;
	}
}
