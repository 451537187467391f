using UnityEngine;
using System;

/// <summary>
/// 列車スリープ確認
/// The toy falls asleep when it is left stopped for 5 minutes: StartSleepCheck times that, then
/// shows a one-button dialog and calls back when it is closed. StopSleepCheck cancels the count.
/// </summary>
public class TrainSleepChecker : MonoBehaviour
{
	/** 停止からスリープまでの時間（秒） */
	const float SleepTime = 300f;

	/** 残り時間 */
	float timer;

	/** 計測中 */
	bool isChecking;

	/** ダイアログを閉じた時の処理 */
	Action onSleep;

	/**
	 * 停止時間の計測を（やり直して）開始する
	 *
	 * @param onSleep スリープのダイアログを閉じた時の処理
	 */
	public void StartSleepCheck (Action onSleep)
	{
		this.onSleep = onSleep;
		timer = SleepTime;
		isChecking = true;
	}

	/**
	 * 計測をやめる
	 */
	public void StopSleepCheck ()
	{
		isChecking = false;
	}

	void Update ()
	{
		if (!isChecking) {
			return;
		}

		timer -= Time.deltaTime;
		if (timer > 0) {
			return;
		}

		isChecking = false;
		DialogComponent.Show ("確認", "電車がスリープしました。メニュー画面に戻ります。", onSleep);
	}
}
