/*
 * Drives a train's speed and its engine sound, once per frame. Update first moves _speed toward a
 * target built from _actualSpeed and the gear ratio. It then calls the sequence method that
 * _sequenceNo selects through the _method array. Those methods swap the looping clip on the first
 * AudioSource and move between Neutral, Run and Stop by comparing _speed with that target. Auto
 * mode ignores the target and only lets _speed fall toward _actualSpeed. Awake must run before
 * Update to fill _method, and Start must run before it to load the clips and AudioSources that the
 * sequence methods read.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework;

//
//  列車管理
//
public class goTrain : goBehaviourBase {
	//  ギア定義
	public const int GearStop = 0;		//  停止
	public const int GearLow = 1;		//  低速
	public const int GearHigh = 2;		//  高速
	/// <summary>
	/// MAX_GEAR is both the highest ratio and the divisor in GetTSpeed, so ratio 2 targets the full
	/// _actualSpeed and ratio 1 targets half of it.
	/// </summary>
	private static readonly int MAX_GEAR = 2;	//  最大ギア

	//  シーケンス定義
	public enum eSequenceNo {
		None = 0,
		Neutral,
		Run,
		Stop,
		Auto,

		Num,
	}

	//  制御方法の追加時は要注意っ！！ eSequenceNo と順番が連動してるよ！！
	private delegate void Method();			//  制御メソッド型
	/// <summary>
	/// Update indexes this array directly with _sequenceNo, so entry i must be the method for
	/// eSequenceNo value i. Num has no entry, and setting it would throw on the next Update.
	/// </summary>
	private Method[] _method;				//  制御メソッド配列
	//  シーケンス管理
	private int _sequenceNo;
	private int _seqStep;
	private float _changeSpeed;

	//  Sound
	private List<AudioClip> _audioClipList = new List<AudioClip>();
	private float _audioRate = 1.0f;

	/// <summary>
	/// Looping drive clips indexed by _gearRatio (0 to 2). This field points at either
	/// homeGearSounds or runGearSounds, so switching sets swaps the whole table at once.
	/// </summary>
	private List<AudioClip> gearSounds;
	private List<AudioClip> homeGearSounds;
	private List<AudioClip> runGearSounds;

	//  Sound System
	private AudioSource _audio;							        //  サウンド再生用 その１
	private AudioSource _audioSub;							    //  サウンド再生用 その２

	public void SetSequenceNo(eSequenceNo sequenceNo, int seqStep = 0) {
		_sequenceNo = (int)sequenceNo;
		_seqStep = seqStep;
	}

	//  シーケンス番号の判定
	public bool IsSequenceNo(eSequenceNo sequenceNo) {
		if (_sequenceNo == (int)sequenceNo) {
			return true;
		}
		return false;
	}

	//  T 車速
	private int _actualSpeed;						//  実際の車速
	private goDTMFAnalysis _dtmfAnalysis;
	//  T ギア
	private int _gearRatio = 1;						//  ギア.
	private float _speed;						//  車速
	private float _speedRate;					//  車速倍率
	private const float _defaultSpeedRate = 0.15f;					//  標準車速倍率

	public void SetActualSpeed(int value) {
		_actualSpeed = value;
	}
	public int GetActualSpeed() {
		return _actualSpeed;
	}

	public int GetGearRatio() {
		return _gearRatio;
	}

	public void SetSpeed(float speed) {
		_speed = speed;
	}
	public float GetSpeed() {
		return _speed;
	}
	/// <summary>
	/// Returns _speed as a fraction of 100, with the part above 0.8 halved. For example, _speed 100
	/// gives 1.0, which becomes (1.0 - 0.8) * 0.5 + 0.8 = 0.9. When _actualSpeed is 0 it reports
	/// 1.0 whatever _speed is.
	/// </summary>
	public float GetSpeedPer() {
		if (_actualSpeed == 0) {
			return 1.0f;
		}

		float per = (_speed * 0.01f);
		//  力行率 高速域補正
		if (per > 0.8f) {
			per = (per - 0.8f) * 0.5f + 0.8f;
		}
		return per;
	}

	/// <summary>
	/// Speed step applied per frame, not scaled by frame time. It is added while accelerating, 2.5
	/// times it is subtracted while braking, and 1.5 times it is subtracted in Auto.
	/// </summary>
	private float _secAccelSpeed = 5.0f / 6.0f;
	public virtual void Awake() {
		_method = new Method[]{
			method_None,        //  何も処理しないフェイルセーフ用　必ず 0 にしぃよ！
			method_Neutral,
			method_Run,
			method_Stop,
			method_Auto,
		};

		_style = new GUIStyle();
		_styleState = new GUIStyleState();
		_styleState.textColor = Color.red;
		_style.fontSize = 40;
		_style.normal = _styleState;
	}

	//  初期化
	public virtual void Start() {
		AudioSource[] audios = this.GetComponents<AudioSource>();
		if (audios.Length < 2) {
			Debug.LogError("audio source error!!");
		}
		// _audio carries the looping drive clips that the sequence methods swap; _audioSub is kept
		// for one-shot effects such as the brake sound.
		_audio = audios[0];
		_audioSub = audios[1];

		//  サウンド取得
		_audioClipList.Add(Resources.Load<AudioClip>("Sound/train-parked1"));       // 停車中
		_audioClipList.Add(Resources.Load<AudioClip>("SoundExt/3"));   // 停車中駆動状態
		_audioClipList.Add(Resources.Load<AudioClip>("SoundExt/4"));    // レールの音(加速)
		_audioClipList.Add(Resources.Load<AudioClip>("SoundExt/12"));   // railway-2
		_audioClipList.Add(Resources.Load<AudioClip>("SoundExt/23"));   // 車同士のつなぎ目
		_audioClipList.Add(Resources.Load<AudioClip>("SoundExt/13"));   // 警笛２
		_audioClipList.Add(Resources.Load<AudioClip>("SoundExt/5-A"));  // 電車を走らせている 103
		_audioClipList.Add(Resources.Load<AudioClip>("SoundExt/5-B"));  //
		_audioClipList.Add(Resources.Load<AudioClip>("Sound/se02"));    // 警笛

		// Each gear set holds three clips, one for each gear ratio 0 to 2, matching the index that
		// method_Run uses.
		homeGearSounds = new List<AudioClip>();
		homeGearSounds.Add(_audioClipList[0]);
		homeGearSounds.Add(_audioClipList[1]);
		homeGearSounds.Add(_audioClipList[2]);

		runGearSounds = new List<AudioClip>();
		runGearSounds.Add(_audioClipList[3]);
		runGearSounds.Add(_audioClipList[6]);
		runGearSounds.Add(_audioClipList[7]);

		gearSounds = homeGearSounds;

		_speedRate = _defaultSpeedRate;
	}

	public void SetHomeGearSounds() {
		gearSounds = homeGearSounds;
	}

	public void SetRunGearSounds() {
		gearSounds = runGearSounds;
	}

	public virtual void Update() {
		// Speed is updated before the sequence method runs, so that frame's state checks see the
		// new _speed.
		updateSpeed();

		production();

		//  制御メソッド
		if (_method != null)
			_method[_sequenceNo]();
	}

	private void method_None() {
	}
	
	//  始動しますする
	public void SetNeutral() {
		SetSequenceNo(eSequenceNo.Neutral);
	}
	private void method_Neutral() {

		if (_speed > 0) {
			SetSequenceNo(eSequenceNo.Run);
			return;
		}

		// Comparing the clip first keeps the loop from restarting every frame; only the entry into
		// this state rewinds and plays it.
		if (_audio.clip != _audioClipList[0]) {
			_audio.clip = _audioClipList[0];
			_audio.loop = true;
			_audio.time = 0f;
			_audio.Play();
		}
    }
    
	private void method_Run() {
		// The clip follows the current gear, so a gear change while running swaps to that gear's
		// loop.
		if (_audio.clip != gearSounds[_gearRatio]) {
			_audio.clip = gearSounds[_gearRatio];
			_audio.loop = true;
			_audio.Play();
		}

		// Leaves for Stop only when _speed is above the target, for example while easing down
		// after the gear drops.
		if (!IsSpeedUp()) {
			SetSequenceNo(eSequenceNo.Stop);
			return;
		}
    }

	private void method_Stop() {
		// Stop plays no clip of its own, so whatever _audio was looping keeps going. It returns to
		// Neutral once stopped, or to Run once the target is back at or above _speed.
		if (_speed <= 0) {
			SetSequenceNo(eSequenceNo.Neutral);
			return;
		}

		if (IsSpeedUp()) {
			SetSequenceNo(eSequenceNo.Run);
			return;
		}
	}
    
	/// <summary>
	/// Chooses between only two loops, entry 6 while moving and entry 0 at rest, regardless of gear
	/// ratio or gear set.
	/// </summary>
	private void method_Auto() {
		//  永遠に走らせるぜ！
		if (_speed > 0) {
			if (_audio.clip != _audioClipList[6]) {
				_audio.clip = _audioClipList[6];
				_audio.loop = true;
				_audio.time = 0f;
				_audio.Play();
			}
		} else {
			if (_audio.clip != _audioClipList[0]) {
				_audio.clip = _audioClipList[0];
				_audio.loop = true;
				_audio.time = 0f;
				_audio.Play();
			}
		}
	}
	public void SetAuto() {
		SetSequenceNo(eSequenceNo.Auto);
	}
	public void ResetAuto() {
		SetSequenceNo(eSequenceNo.Neutral);
	}
	public bool IsAuto() {
		return IsSequenceNo(eSequenceNo.Auto);
	}

	//  ギア制御
	public void GearChange(int gear) {
		// Maps the incoming value onto the ratio as follows: GearStop (0) gives 2, GearLow (1)
		// gives 1, and GearHigh or any other value gives 0.
		switch (gear) {
		case GearStop:
			_gearRatio = MAX_GEAR;
			break;
		case GearLow:
			_gearRatio = MAX_GEAR - 1;
			break;
		default:
			_gearRatio = 0;
			break;
		}
	}

	private void gearControl() {
		//  ギアチェンジ
		if (IsTrigGearStop()) {
			_gearRatio = 0;
		} else if (IsTrigGearLow()) {
			_gearRatio = 1;
		} else if (IsTrigGearHigh()) {
			_gearRatio = 2;
		}
	}

	//  ギアを上にする
	private bool IsTrigGearHigh() {
		bool bRet = false;
		return bRet;
	}
	//  ギアを下にする
	private bool IsTrigGearLow() {
		bool bRet = true;
		return bRet;
	}
	//  ギアを停止にする
	private bool IsTrigGearStop() {
		bool bRet = false;
		return bRet;
	}

	private void production() {
	}

	//  ライト制御ボタン
	private bool IsTrigLightBtn() {
		bool bRet = false;
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig(goDTMFAnalysis.ePadCode.PadSP);
		return bRet;
	}

	//  音声操作
	private bool IsTrigSoundBtn1() {
		bool bRet = false;
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig( goDTMFAnalysis.ePadCode.Pad8 );
		return bRet;
	}
	private bool IsTrigSoundBtn2() {
		bool bRet = false;
		// True when either pad is reported triggered. Both calls always run, because |= does not
		// short-circuit.
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig( goDTMFAnalysis.ePadCode.Pad2 );
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig( goDTMFAnalysis.ePadCode.Pad9 );
		return bRet;
	}

	private bool IsTrigSoundBtn3() {
		bool bRet = false;
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig( goDTMFAnalysis.ePadCode.Pad3 );
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig( goDTMFAnalysis.ePadCode.Pad0 );
		return bRet;
	}

	private bool IsTrigSoundBtn4() {
		bool bRet = false;
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig( goDTMFAnalysis.ePadCode.Pad7 );
		bRet |= goSingletonBehaviour<goDTMFManager>.Instance.IsPadTrig( goDTMFAnalysis.ePadCode.PadKM );
		return bRet;
	}

	//  車速の更新
	private void updateSpeed() {
		//  オート時はブレーキが効くまでに遅延をいれるっ！
		if (IsAuto()) {
			// In Auto, _speed only falls: each frame it is above _actualSpeed it drops by 1.25
			// (5/6 × 1.5). It never rises here, so raising _actualSpeed during Auto leaves _speed
			// unchanged.
			if (_speed > _actualSpeed) {
				_speed -= _secAccelSpeed * 1.5f;
			}
			return;
		}

		float targetSpeed = GetTSpeed(_gearRatio);
		float accel = targetSpeed - _speed;
		// Within one step of the target, _speed snaps onto it, which is what lets IsSpeedChange
		// read false. For example, target 2 from 0 goes 0.83, 1.67, then snaps to 2.
		if (Mathf.Abs(accel) <= _secAccelSpeed) {
			_speed = targetSpeed;
			return;
		}

		if (accel > 0) {
			_speed += _secAccelSpeed;
		} else {
			_speed -= _secAccelSpeed * 2.5f;
		}
    }

	//  目標車速計算
	private float GetTSpeed(int gearRatio) {
		// With _actualSpeed 5 and ratio 1, this gives 2.5.
		return gearRatio * _actualSpeed / (float)MAX_GEAR;
	}
	//  高速化
	public bool IsSpeedUp() {
		float targetSpeed = GetTSpeed(_gearRatio);
		// Being at the target counts as speeding up, so once the snap reaches equality the train
		// stays in Run.
		return (_speed <= targetSpeed);
	}
	//  スピード状況
	public bool IsSpeedChange() {
		float targetSpeed = GetTSpeed(_gearRatio);
		return (_speed != targetSpeed);
	}

	//  外部アクセス
	//  ライトコントロール可能
	public void _SetPossibleLightCtrl(bool value) {
		_possibleLightCtrl = value;
	}
	public bool IsPossibleLightCtrl() { return _possibleLightCtrl; }
	//  ライトON
	public bool IsLight() { return _light; }

	//  減速状態
	public bool IsSlow() {
		// True in gear ratio 0 or 1, or when _speed exactly equals half of _actualSpeed, which is
		// the ratio-1 target.
		return _gearRatio == GearStop || _gearRatio == GearLow || _speed == GetTSpeed(GearLow);
	}
	//  低速時の車速を設定
	public void SetSlowActualSpeed() {
		// Truncates the ratio-1 target to an int. For example, _actualSpeed 5 becomes 2, and each
		// further call halves it again (2 becomes 1).
		SetActualSpeed((int)GetTSpeed(GearLow));
	}
	//  ブレーキ音
	public void PlayBrakeSe() {
		// Played as a one-shot on the second source, so it overlaps the drive loop on _audio
		// instead of replacing it.
		_audioSub.PlayOneShot(_audioClipList[3]);
	}

	bool _possibleLightCtrl;							//  ライト操作可能フラグ
	bool _light;

	//  デバッグ用
	GUIStyle _style;
	GUIStyleState _styleState;
}
