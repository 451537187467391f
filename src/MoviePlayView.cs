using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 夢の扉の動画: shows the warp when the dream door opens, plays the movie the model hands out
/// through VideoPlayHelper and tells the controller when it has ended.
/// </summary>
public class MoviePlayView : MonoBehaviour
{
	[SerializeField]
	MediaPlayerCtrl player;

	/** 動画の表示先 */
	[SerializeField]
	RawImage screen;

	/** ワープ表示 */
	[SerializeField]
	GameObject warp;

	VideoPlayHelper helper;

	public void Init (ControlModeController controller, ControlModeModel model)
	{
		helper = new VideoPlayHelper (player, screen);
		helper.OnVideoEnd += controller.StopMovie;

		model.AddActionDreamDoorStartListener (() => warp.SetActive (true));
		model.AddActoinPlayMovieListener (Play);
		model.AddActionStopMovieListener (Stop);
	}

	void Play (string path)
	{
		warp.SetActive (false);
		screen.gameObject.SetActive (true);
		helper.Play (path);
	}

	void Stop ()
	{
		warp.SetActive (false);
		helper.Stop ();
		screen.gameObject.SetActive (false);
	}
}
