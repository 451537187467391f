using UnityEngine;
using System;
/// <summary>
/// 通信環境がWiFi・3G・4Gに接続されているかをチェックするクラスです
/// </summary>
public class InternetConnect
{
	/// <summary>
	/// Internetの接続状態をチェックする接続状態チェック
	/// </summary>
	public enum ConnectCheckState
	{
		/// <summary>
		/// 切断
		/// </summary>
		NOTCONNECT,
		/// <summary>
		/// 接続中
		/// </summary>
		CONNECTING,
		/// <summary>
		/// 接続チェック中
		/// </summary>
		CHECKING
	};

	// インターネットと接続されていることを判定するフラグ
	private bool isConnect;
	// 現在時刻を取得しているか判定するフラグ
	private bool isCheckDateTime;
	// 現在時刻取得が完了を判定するフラグ
	private bool FinishCheckDateCorrect;
	// インスタンス生成
	private static InternetConnect instance;

	private InternetConnect ()
	{
		Init ();
	}

	/// <summary>
	/// インスタンス返却
	/// </summary>
	/// <value>The instance.</value>
	public static InternetConnect Instance {
		get {
			if (instance == null) {
				instance = new InternetConnect ();
			}
			return instance;
		}
	}
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init ()
	{
		isConnect = false;
		isCheckDateTime = false;
		FinishCheckDateCorrect = false;
	}

	/// <summary>
	/// Internetの接続状態をチェックする
	/// </summary>
	/// <returns>The current connection check state.</returns>
	public ConnectCheckState IsInternetConnect ()
	{
		if (isCheckDateTime) {
			return ConnectCheckState.CHECKING;//現在時刻取得中
		} else if (FinishCheckDateCorrect) {
			// After one successful fetch this keeps reporting CONNECTING until Init clears the
			// flags.
			return ConnectCheckState.CONNECTING;//接続完了
		} else if (isConnect) {
			// isConnect is left set without the other flags only after a failed time fetch, so
			// NOTCONNECT is repeated until Init is called.
			return ConnectCheckState.NOTCONNECT;//インターネットに接続していない
		}

		isConnect = true;

		//Internetに接続されていない
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			isConnect = false;
			return ConnectCheckState.NOTCONNECT;
		}
		//モバイルに接続さている
		if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			// Mobile data skips the time fetch and clears isConnect, so every call reads
			// reachability again.
			isConnect = false;
			return ConnectCheckState.CONNECTING;
		} else {
			// 現在時刻取得
			GetDateTimeNict.Instance.CheckInternetConnect (GetDateTimeCallback);
			isCheckDateTime = true;
			return ConnectCheckState.CHECKING;
		}
	}

	/// <summary>
	/// 現在時刻の取得チェック
	/// </summary>
	/// <param name="date">Date.</param>
	public void GetDateTimeCallback (DateTime date)
	{
		isConnect = false;
		isCheckDateTime = false;
		// A MinValue date means the time fetch failed; isConnect records that failure for later
		// calls.
		if (date.CompareTo (DateTime.MinValue) == 0) {
			isCheckDateTime = false;
			isConnect = true;
		} else {
			FinishCheckDateCorrect = true;
		}
	}
}
