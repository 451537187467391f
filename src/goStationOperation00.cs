/*
 * Scrolls a station backdrop sideways. Start gathers three pillar rows, the window, escalator,
 * chair and the people group that matches dispType, sets the window sprite for the player's time
 * zone, then lays everything out with InitPos. Each Scroll call lets the base shift texture
 * offsets, then moves the first pillar row and the props right by value times 1000, wrapping each
 * back once it passes its limit. The other two pillar rows are never moved directly: updatePillar
 * recomputes them from the first row by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;

public class goStationOperation00 : goStationOperationBase {
	private GameObject _windowObj;
	private GameObject _escalatorObj;
	private GameObject _chairObj;
	private GameObject _peopleObj;
	/// <summary>
	/// Only this row is moved by InitPos and Scroll. The two lists below copy its positions by
	/// index, so each needs at least as many children.
	/// </summary>
	private List<GameObject> _pillar00List = new List<GameObject>();
	private List<GameObject> _pillar01List = new List<GameObject>();
	private List<GameObject> _pillar02List = new List<GameObject>();

	public override void Start(){
		base.Start();

		GameObject root = GameObjectExtensions.FindDeep(gameObject,"pillar00_root");
		for(int i =  0;i < root.transform.childCount;++i){
			_pillar00List.Add(root.transform.GetChild(i).gameObject);
		}

		GameObject pillar01_root = GameObjectExtensions.FindDeep(gameObject,"pillar01_root");
		for(int i =  0;i < pillar01_root.transform.childCount;++i){
			_pillar01List.Add(pillar01_root.transform.GetChild(i).gameObject);
		}

		GameObject pillar02_root = GameObjectExtensions.FindDeep(gameObject,"pillar02_root");
		for(int i =  0;i < pillar02_root.transform.childCount;++i){
			_pillar02List.Add(pillar02_root.transform.GetChild(i).gameObject);
		}

        _windowObj = GameObjectExtensions.FindDeep(gameObject,"window");
		_escalatorObj = GameObjectExtensions.FindDeep(gameObject,"escalator00");
		_chairObj = GameObjectExtensions.FindDeep(gameObject,"chair00");

		_peopleObj = GameObjectExtensions.FindDeep(gameObject,"PeopleGroupIn");
		// Exactly one group stays active and _peopleObj ends up pointing at it, so Scroll and
		// StartPeopleAnimation act on the shown group.
		if(dispType == StationDispType.In){
			GameObject peopleObj = GameObjectExtensions.FindDeep(gameObject,"PeopleGroupOut");
			peopleObj.SetActive(false);
		}
		else{
			_peopleObj.SetActive(false);
			_peopleObj = GameObjectExtensions.FindDeep(gameObject,"PeopleGroupOut");
		}

		Image img = _windowObj.GetComponent<Image>();
		int timeZoneNum = goSingletonBehaviour<goPlayerData>.Instance.GetTimeZone();

		goRouteManager.eTimeZone timeZone = (goRouteManager.eTimeZone)timeZoneNum;
		// Any other time zone leaves the sprite set in the scene.
		switch(timeZone){
		case goRouteManager.eTimeZone.Noon:img.sprite = Resources.Load<Sprite>("Station/Texture/station00_bg00");break;
		case goRouteManager.eTimeZone.Evening:img.sprite = Resources.Load<Sprite>("Station/Texture/station00_bg00b");break;
		case goRouteManager.eTimeZone.Night:img.sprite = Resources.Load<Sprite>("Station/Texture/station00_bg00c");break;
		}
		InitPos();
	}
    
    public void InitPos(){
		Vector3 vec = Vector3.zero;
		for(int i =  0;i < _pillar00List.Count;++i){
			vec = _pillar00List[i].transform.localPosition;
			// Pillars sit 320 apart from -800: i = 0 gives -800, i = 2 gives -160 and i = 4 gives
			// 480.
			vec.x = 320.0f * (i-2) - 160.0f;
			_pillar00List[i].transform.localPosition = vec;
		}
		updatePillar();

		vec = _escalatorObj.transform.localPosition;
		// Random.Range with int bounds excludes the upper bound, so x is either -224 or -1024.
		vec.x = Random.Range(0,2) * -800.0f -224.0f;
		_escalatorObj.transform.localPosition = vec;

		vec = _chairObj.transform.localPosition;
		vec.x = Random.Range(0,2) * -320.0f;
		_chairObj.transform.localPosition = vec;
    }

    private void updatePillar(){
		for(int i =  0;i < _pillar00List.Count;++i){
			Vector3 pillar00vec = _pillar00List[i].transform.localPosition;
			// The shift toward x = 0 grows with distance from it. At x = -800 the factor is 2,
			// which puts row 01 at -550 and row 02 at -400.
			float magnification = ((pillar00vec.x) * -0.0025f);

			Vector3 vec = _pillar01List[i].transform.localPosition;
			vec.x = pillar00vec.x +  magnification * 125.0f;
			_pillar01List[i].transform.localPosition = vec;

			vec = _pillar02List[i].transform.localPosition;
			vec.x = pillar00vec.x + magnification * 200.0f;
			_pillar02List[i].transform.localPosition = vec;
		}

    }
	public override void Scroll(float value)
	{
		base.Scroll(value);
		float sx = value * 1000.0f;
		Vector3 vec;

		foreach(GameObject obj in _pillar00List){
			vec = obj.transform.localPosition;
			vec.x += sx;
			if(vec.x > 640.0f ){
				vec.x -= 640.0f * 2.0f;
			}
			obj.transform.localPosition = vec;
		}
		updatePillar();

		vec = _escalatorObj.transform.localPosition;
		vec.x += sx;
		if(vec.x > 800.0f ){
			// Jumps back by 0 to 4 times 1600. A roll of 0 leaves it past 800, so the next call
			// rolls again.
			vec.x -= Random.Range(0,5) * 1600;
		}
		_escalatorObj.transform.localPosition = vec;

		vec = _chairObj.transform.localPosition;
		vec.x += sx;
		if(vec.x > 800.0f ){
			// Subtracts 1600 or 1280, so a chair at 810 lands at -790 or -470.
			vec.x -= 1600.0f + Random.Range(0,2) * -320.0f;
		}
		_chairObj.transform.localPosition = vec;

		vec = _peopleObj.transform.localPosition;
		vec.x += sx;
		if(vec.x > 800.0f ){
			vec.x -= 800.0f;
		}
		_peopleObj.transform.localPosition = vec;
	}

	public override void StartPeopleAnimation()
	{
		_peopleObj.GetComponent<Animator>().SetBool("Lamp",true);
	}
}
