using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The sunset and night filters over the camera picture. Each fades in when it starts; the end of
/// the sunset's fade is reported through ActionSunsetAnimationStartEnd.
/// </summary>
public class TimeFilterComponent : MonoBehaviour
{
	public enum TimeFilterKind
	{
		SunsetFilter,
		NightFilter,
	}

	/** フェードインの時間（秒） */
	const float FadeTime = 3f;

	[SerializeField]
	Image sunsetFilter;

	[SerializeField]
	Image nightFilter;

	/** 夕焼けのアニメーションが終わった時に呼ばれる */
	public Action ActionSunsetAnimationStartEnd;

	/** フェードイン中のフィルタ */
	Image fadeFilter;

	float fadeTimer;

	public void SunsetStart ()
	{
		FadeStart (sunsetFilter);
	}

	/**
	 * 夕焼けから夜に切り替える
	 */
	public void NightStart ()
	{
		sunsetFilter.gameObject.SetActive (false);
		FadeStart (nightFilter);
	}

	public void Stop (TimeFilterKind kind)
	{
		Image filter = kind == TimeFilterKind.SunsetFilter ? sunsetFilter : nightFilter;
		filter.gameObject.SetActive (false);
	}

	void FadeStart (Image filter)
	{
		fadeFilter = filter;
		fadeTimer = 0;
		SetAlpha (filter, 0);
		filter.gameObject.SetActive (true);
	}

	void Update ()
	{
		if (fadeFilter == null) {
			return;
		}

		fadeTimer += Time.deltaTime;
		SetAlpha (fadeFilter, Mathf.Clamp01 (fadeTimer / FadeTime));
		if (fadeTimer < FadeTime) {
			return;
		}

		bool isSunset = fadeFilter == sunsetFilter;
		fadeFilter = null;
		if (isSunset && ActionSunsetAnimationStartEnd != null) {
			ActionSunsetAnimationStartEnd ();
		}
	}

	static void SetAlpha (Image image, float alpha)
	{
		Color color = image.color;
		color.a = alpha;
		image.color = color;
	}
}
