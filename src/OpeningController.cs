/*
 * Startup screen. It registers its BGM source with BgmManager, disables screen sleep, runs the
 * downloader behind an indicator, and initializes recording. BGM waits until the voice clip stops,
 * checked once per frame. A pointer-up loads the menu only after the download flow reports
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class OpeningController : MonoBehaviour {

	[SerializeField]
	private AudioSource bgm;

	[SerializeField]
	private AudioSource voice;

	[SerializeField]
	private Text version;

	[SerializeField]
	private DownLoadManager dlmanager;

	[SerializeField]
	private GameObject indicatorBackground;

	private bool isDLFinish;

	void Start() {
		BgmManager.Instance.SetAudioSource (bgm);
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
		Screen.sleepTimeout = -1;


		StartCoroutine (WaitBgm());
		version.text = string.Empty;
		ShowIndicator ();
		dlmanager.DownloadStart ();
		dlmanager.ActionDLFlowFinish += DownLoadFinish;
		IOSRecordManager.Instance.Init ();
	}

	void Update() {
	}

	private IEnumerator WaitBgm() {
		while (voice.isPlaying) {
			yield return 0;
		}
		bgm.Play ();
	}

	private void DownLoadFinish() {
		isDLFinish = true;
		DismissIndicator ();
	}

	/// <summary>
	/// Taps before DownLoadFinish has set isDLFinish are ignored.
	/// </summary>
	public void OnPointerUP() {
		if (isDLFinish) {
			SceneManager.LoadScene (Scenes.Menu);
		}
	}

	private void ShowIndicator() {
		indicatorBackground.SetActive (true);
		IndicatorManager.Instance.Start ();
	}

	private void DismissIndicator() {
		indicatorBackground.SetActive (false);
		IndicatorManager.Instance.Stop();
	}
}
