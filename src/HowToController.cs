/*
 * Pages through instruction images. Each child of bgGroup is one page, and only the page at
 * currentBgIndex is active. The next and previous handlers swap the active child and show or hide
 * the two buttons, which keeps the index between 0 and the last page. Back waits briefly for the
 * click sound and then loads the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class HowToController : MonoBehaviour {

	#region Member

	// マスコン詳細へのURL
	private static readonly string MasconDetailUrl = "http://www.toymaker.example/products/mascon/index.htm";

	// 音声再生用
	private AudioSource player;

	// ボタンのダブルタップ防止フラグ
	private bool clicked;

	/// <summary>
	/// 背景オブジェクトをまとめる空オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject bgGroup;

	/// <summary>
	/// 「つぎへ」ボタン
	/// </summary>
	[SerializeField]
	private GameObject nextButton;

	/// <summary>
	/// 「もどる」ボタン
	/// </summary>
	[SerializeField]
	private GameObject prevButton;

	/// <summary>
	/// 表示中の背景番号
	/// </summary>
	private int currentBgIndex;

	/// <summary>
	/// 背景オブジェクト
	/// </summary>
	private Transform[] bgObjects;

	#endregion Member

	#region implements UnityEngine

	private void Awake() {
		player = GetComponent<AudioSource> ();
		prevButton.SetActive (false);

		// All children are collected and hidden, then page 0 is shown, since currentBgIndex starts
		// at 0. bgGroup needs at least one child, or indexing the empty array throws.
		bgObjects = new Transform[bgGroup.transform.childCount];

		for (int i = 0; i < bgGroup.transform.childCount; i++) {
			bgObjects [i] = bgGroup.transform.GetChild (i);
			bgObjects [i].gameObject.SetActive (false);
		}

		bgObjects [currentBgIndex].gameObject.SetActive (true);
	}

	#endregion implements UnityEngine

	#region implements

	/// <summary>
	/// 「つぎへ」ボタンが押されました。
	/// </summary>
	public void OnClickNext() {
		player.Play ();

		bgObjects [currentBgIndex].gameObject.SetActive (false);
		currentBgIndex++;

		// With 3 pages, moving from index 1 to 2 gives 2 == Length-1, so the next button hides.
		// Hiding it is what keeps OnClickNext from running past the end.
		nextButton.SetActive (currentBgIndex != bgObjects.Length-1);
		prevButton.SetActive (true);

		bgObjects [currentBgIndex].gameObject.SetActive (true);

	}

	/// <summary>
	/// 「もどる」ボタンが押されました。
	/// </summary>
	public void OnClickPrev() {
		player.Play ();

		bgObjects [currentBgIndex].gameObject.SetActive (false);
		currentBgIndex--;

		// The mirror of the next handler: reaching index 0 hides the previous button, so the index
		// cannot go negative.
		prevButton.SetActive (currentBgIndex != 0);
		nextButton.SetActive (true);

		bgObjects [currentBgIndex].gameObject.SetActive (true);

	}

	/// <summary>
	/// マスコンリンクが押されました。
	/// </summary>
	public void OnClickMasconDetail() {
		player.Play ();

		URLViewHelper.MasconInfoURLOpen ();
	}

	/// <summary>
	/// 戻るボタンが押されました。
	/// </summary>
	public void OnClickBack() {

		// clicked blocks repeated back taps during the 0.15 s sound wait.
		if (clicked) {
			return;
		}
		StartCoroutine (WaitClickSE (() => SceneManager.LoadScene(Scenes.Menu)));
	}

	#endregion implements

	private IEnumerator WaitClickSE(System.Action action) {
		player.Play ();
		clicked = true;
		yield return new WaitForSeconds (0.15f);
		clicked = false;
		action ();
	}
}
