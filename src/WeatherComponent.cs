/*
 * Shows one weather effect at a time as a child instance of a rain, thunder, fog or snow prefab,
 * and fades it out when its duration runs out. Each public weather call first destroys the current
 * instance; CommonWeatherSetting then caches the new instance's particle systems and alpha tween
 * and applies the current gear. Update counts the duration down, stops the particles and reverses
 * the tween, whose end callback destroys the instance. Rain and thunder also spawn raindrop clones
 * while the driver camera is on and the gear is Stop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeatherComponent : MonoBehaviour {

	/// <summary>
	/// These are the external-force multipliers per gear. Back is negative so the force points the
	/// other way, and Stop keeps a small force of 1.
	/// </summary>
	private static readonly float PARTICLE_SPEED_FAST = 50f;
	private static readonly float PARTICLE_SPEED_SLOW = 20f;
	private static readonly float PARTICLE_SPEED_STOP = 1f;
	private static readonly float PARTICLE_SPEED_BACK = -20f;

	[SerializeField]
	private GameObject rainObj;
	[SerializeField]
	private GameObject fogObj;
	[SerializeField]
	private GameObject snowObj;
	[SerializeField]
	private GameObject thunderObj;

	[SerializeField]
	private GameObject rainDropObj;
	private static readonly float DropInterval = 0.1f;

	private GameObject wetherObj;
	private TweenAlphaSprite tweenAlphaScript;

	private List<ParticleSystem> listParticleSystem;

	private float durationTimer;
	private bool stopFlag;

	private bool isDriverCamera = false;
	private ControllModeInputManager.Gear gear = ControllModeInputManager.Gear.Stop;

	private bool isActive = false;
	public bool IsActive {
		get { return isActive; }
	}

	private bool isDrop = false;
	private float dropTimer = 0f;
	private List<GameObject> listRaindropObj;

	// Use this for initialization
	void Start () {
		listParticleSystem = new List<ParticleSystem>();
		listRaindropObj = new List<GameObject>();
	}
	
	// Update is called once per frame
	void Update () {
		CheckParticleDuration();
		RainDropEnable();
	}

	/// <summary>
	/// This parameterless overload removes only the current effect instance; the call with an
	/// argument inside it goes to Unity's Object.Destroy.
	/// </summary>
	void Destroy() {
		if(wetherObj != null) {
			Destroy(wetherObj);
			wetherObj = null;
		}
	}

	private TweenAlphaSprite GetTweenAlphaScript() {
		if(wetherObj == null) {
			return null;
		}
		return wetherObj.GetComponentInChildren<TweenAlphaSprite>();
	}

	private List<ParticleSystem> GetParticleSystemList() {
		if(wetherObj == null) {
			return new List<ParticleSystem>();
		}

		List<ParticleSystem> list = new List<ParticleSystem>();
		ParticleSystem[] array = wetherObj.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in array) {
			list.Add(ps);
		}

		return list;
	}


	public void Rain(float duration, ControllModeInputManager.Gear gear) {
		Destroy();
		wetherObj = Instantiate(rainObj, transform.position, transform.rotation);
		CommonWeatherSetting(duration, gear);
		isDrop = true;
	}

	public void Thunder(float duration, ControllModeInputManager.Gear gear) {
		Destroy();
		// Thunder spawns at its prefab's own position rather than this object's, but still takes
		// this object's rotation.
		wetherObj = Instantiate(thunderObj, thunderObj.transform.position, transform.rotation);
		CommonWeatherSetting(duration, gear);
		isDrop = true;
	}

	public void Fog(float duration, ControllModeInputManager.Gear gear) {
		Destroy();
		wetherObj = Instantiate(fogObj, transform.position, transform.rotation);
		CommonWeatherSetting(duration, gear);
	}

	public void Snow(float duration, ControllModeInputManager.Gear gear) {
		Destroy();
		wetherObj = Instantiate(snowObj, transform.position, transform.rotation);
		CommonWeatherSetting(duration, gear);
	}

	private void CommonWeatherSetting(float duration, ControllModeInputManager.Gear gear) {
		durationTimer = duration;
		stopFlag = false;
		isActive = true;
		wetherObj.transform.parent = transform;
		tweenAlphaScript = GetTweenAlphaScript();
		listParticleSystem.Clear();
		listParticleSystem = GetParticleSystemList();
		GearChange(gear);
	}

	private void CheckParticleDuration() {
		if(wetherObj == null || stopFlag) {
			return;
		}

		durationTimer -= Time.deltaTime;
		// stopFlag makes the stop run once. With a duration of 3, the first frame that takes the
		// timer below zero starts the fade-out, and later frames skip the countdown.
		if(durationTimer < 0f) {
			stopFlag = true;
			Stop();
		}
	}

	private void Stop() {
		foreach(ParticleSystem ps in listParticleSystem) {
			ps.Stop();
		}
		tweenAlphaScript.ReverseStart(WeatherAnimationEnd);
	}

	private void WeatherAnimationEnd(GameObject obj) {
		isActive = false;
		isDrop = false;
		Destroy();
	}

	public void GearChange(ControllModeInputManager.Gear gear) {
		this.gear = gear;

		// The gear is stored even when no effect exists, so RainDropEnable and the next
		// CommonWeatherSetting use it.
		if(wetherObj == null) {
			return;
		}	
		float particleSpeed;
		switch(gear) {
		case ControllModeInputManager.Gear.Fast:	particleSpeed = PARTICLE_SPEED_FAST;	break;
		case ControllModeInputManager.Gear.Slow:	particleSpeed = PARTICLE_SPEED_SLOW;	break;
		case ControllModeInputManager.Gear.Back:	particleSpeed = PARTICLE_SPEED_BACK;	break;
		default: particleSpeed = PARTICLE_SPEED_STOP; break;
		}	
		
		foreach(ParticleSystem ps in listParticleSystem) {
			ParticleSystem.ExternalForcesModule module = ps.externalForces;
			module.multiplier = particleSpeed;
		}
	}

	public void CameraChange(bool flag) {
		isDriverCamera = flag;
	}

	private void RainDropEnable() {
		if(isDrop == false) {
			return;
		}

		// Leaving the driver camera removes every drop; moving off Stop only pauses spawning.
		if(isDriverCamera == false) {
			RemoveDrop();
			return;
		}
		if(gear != ControllModeInputManager.Gear.Stop) {
			return;
		}

		CheckDropEnable();
		// At most five drops exist at once; a sixth waits until one has been destroyed and pruned.
		if(listRaindropObj.Count >= 5) {
			return;
		}
		
		dropTimer += Time.deltaTime;
		if(dropTimer < DropInterval) {
			return;
		}

		dropTimer = 0f;

		// Each drop appears within 15 units sideways and 5 vertically of this object, at a fixed z
		// of 10.
		float x = UnityEngine.Random.Range(-15f, 15f);
		float y = UnityEngine.Random.Range(-5f, 5f);
		Vector3 pos = transform.position;
		pos.x += x;
		pos.y += y;
		pos.z = 10f;

		GameObject clone = Instantiate(rainDropObj, pos, Quaternion.identity);
		clone.transform.parent = transform;

		listRaindropObj.Add(clone);
		Animator animator = clone.GetComponent<Animator>();
		animator.SetBool("Drop", true);
	}

	private void CheckDropEnable() {
		// Only the first destroyed entry is removed per call, so several finished drops are pruned
		// over as many frames.
		for(int i = 0; i < listRaindropObj.Count; i++) {
			if(listRaindropObj[i] == null) {
				listRaindropObj.RemoveAt(i);
				break;
			}
		}
	}

	private void RemoveDrop() {
		if(listRaindropObj.Count == 0) {
			return;
		}

		foreach(GameObject go in listRaindropObj) {
			Destroy(go);
		}
		listRaindropObj.Clear();
	}
}
