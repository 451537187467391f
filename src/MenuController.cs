/*
 * Menu hub. On Start it takes over the shared BGM, and each button plays a click before loading
 * its scene. buttonClicked is set by WaitClickSE and never cleared, so only the first tap on this
 * screen takes effect. Starting control mode first checks microphone permission. Every permission
 * branch still ends in the options scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Fenvilor.WiFi;
using System;
using System.Collections;

public class MenuController : MonoBehaviour {

	[SerializeField]
	private MenuView view;

	/// <summary>
	/// BGM用
	/// </summary>
	[SerializeField] AudioSource source;

	private AudioSource player;

	/// <summary>
	/// ボタンを押したか
	/// </summary>
	private bool buttonClicked;

	void Start () {
		Application.targetFrameRate = 30;
		// If BgmManager has no source, this scene's source is handed over and played. If a source
		// exists but is stopped, it is restarted. Otherwise music is already playing, and this
		// scene's duplicate source is destroyed.
		if (!BgmManager.Instance.HaveAudioSource ()) {
			BgmManager.Instance.SetAudioSource (source);
			BgmManager.Instance.Play();
		} else if (!BgmManager.Instance.IsPlaying()) {
				BgmManager.Instance.Play ();
		} else {
			Destroy (source);
		}

		view.Init (this);
		player = GetComponent<AudioSource> ();
	}

	public void StartControlMode () {
		if (buttonClicked) {
			return;
		}
		// Permission denied shows an explanation, and its callback still opens the options scene.
		// If a request is needed, the user is asked. Otherwise the normal delayed-click path runs.
		if (PermissionChecker.Instance.IsMicrophonePermissionDenied ()) {
			buttonClicked = true;
			player.Play ();
			DialogComponent.Show ("マイク使用", "玩具のマスコンを使用する場合マイクを使用する必要があります。" +
				"端末の設定よりマイクの使用を許可してください。",
				() => {
					player.Play();
					SceneManager.LoadScene (Scenes.ControlModeOption);
				});

		} else if (PermissionChecker.Instance.NeedRequestMicrophonePermission ()) {
			buttonClicked = true;
			player.Play ();
			RequestMicrophonePermission(() => {
				SceneManager.LoadScene (Scenes.ControlModeOption);
			});
		} else {
			StartCoroutine(WaitClickSE(delegate() {
				SceneManager.LoadScene (Scenes.ControlModeOption);
			}));
		}
	}

	/// <summary>
	/// あそびかたを開く
	/// </summary>
	public void StartHowto () {
		if (buttonClicked) {
			return;
		}
		StartCoroutine (WaitClickSE (delegate() {
			SceneManager.LoadScene (Scenes.Howto);
		}));
	}

	public void StartAppOption () {
		if (buttonClicked) {
			return;
		}
		StartCoroutine (WaitClickSE (delegate() {
			SceneManager.LoadScene (Scenes.AppOption);
		}));
	}

	#region motorman

	/// <summary>
	/// 機関士モード
	/// </summary>
	public void StartMortormanMode () {
		if (buttonClicked) {
			return;
		}
		StartCoroutine (WaitClickSE (delegate() {
			BgmManager.Instance.Stop ();
			SceneManager.LoadScene (Scenes.MortormanModeCaution);
		}));
	}

	public void StartVideo () {
		if (buttonClicked) {
			return;
		}
		StartCoroutine (WaitClickSE (delegate() {
			SceneManager.LoadScene(Scenes.Video);
		}));
	}



	#endregion motorman


	#region ボタンのタッチ判定と音

	private IEnumerator WaitClickSE(Action action) {
		buttonClicked = true;
		player.Play ();
		yield return new WaitForSeconds (0.15f);
		action ();
	}

	#endregion

	#region マイク利用

	private Action onPermissionGranted;
	private Action onPermissionDenied;

	private void OnRecievedPermissionGranted(string message, Action granted, Action denied) {
		var action = message == "GRANTED" ? granted : denied;
		if (action != null) {
			action ();
		}
	}

	/// <summary>
	/// When no denial handler is given, the default shows the explanation dialog and then calls
	/// onGranted, so the user proceeds either way. Both callbacks go into fields because the result
	/// arrives later.
	/// </summary>
	void RequestMicrophonePermission(Action onGranted, Action onDenied = null) {
		if (onDenied == null) {
			onDenied = delegate {
				DialogComponent.Show ("マイク使用", "玩具のマスコンを使用する場合マイクを使用する必要があります。" +
					"端末の設定よりマイクの使用を許可してください。",
					() => {
						player.Play();
						onGranted();
					});
			};
		}
		onPermissionGranted = onGranted;
		onPermissionDenied = onDenied;

		// The method name is taken from a delegate, so renaming OnResultMicrophonePermission keeps
		// the string passed with this object's name in step.
		string methodName = ((Action<string>)OnResultMicrophonePermission).Method.Name;
		PermissionChecker.Instance.RequestMicrophonePermission (gameObject.name, methodName);	
	}

	/// <summary>
	/// Only the exact message "GRANTED" counts as granted; any other message takes the denial path.
	/// The chosen field is cleared before it is invoked, so a repeated result cannot run the same
	/// callback twice.
	/// </summary>
	void OnResultMicrophonePermission(string message) {
		Action action;
		if (message == "GRANTED") {
			action = onPermissionGranted;
			onPermissionGranted = null;
		} else {
			action = onPermissionDenied;
			onPermissionDenied = null;
		}

		if (action != null) {
			action ();
		}
	}

	#endregion

}
