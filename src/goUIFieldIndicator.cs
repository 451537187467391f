/*
 * Shows one of the first child's sub-objects at a time, chosen from an accumulated scroll distance
 * that Scroll adds to and ClearSprite resets. Start hides every sub-object and collects it, and
 * each Update re-picks the visible one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;

//
//  グラフィック制御クラス
//
public class goUIFieldIndicator : goBehaviourBase {
	public virtual void Awake() {
		_scroll = 0.0f;
	}

	public virtual void Start() {
		GameObject noonImage = gameObject.transform.GetChild(0).gameObject;
		for( int i=0; i<noonImage.transform.childCount; i++ ) {
			GameObject obj = noonImage.transform.GetChild( i ).gameObject;
			obj.SetActive(false);
			_fieldImageObjList.Add(obj);
		}
	}

	public virtual void Update() {
		if ( _fieldImageObjList.Count != 0 ) {
			// Each 10 units of scroll moves on by one object, and the last object holds past the
			// end. With 4 objects, _scroll 25 shows index 2 and _scroll 57 shows index 3.
			int contentsNo = (int)(_scroll / 10.0f);
			if( contentsNo >= _fieldImageObjList.Count ) {
				contentsNo = _fieldImageObjList.Count - 1;
			}
			int i = 0;
			foreach( GameObject obj in _fieldImageObjList ) {
				if (i == contentsNo) {
					obj.SetActive(true);
				} else {
					obj.SetActive(false);
				}
				i++;
			}
		}
	}

	public void Scroll( float value ) {
		_scroll += value;
	}

	public void AddSprite( Sprite sprite ) {
	}

	public void ClearSprite() {
		_spriteList.Clear();
		_scroll = 0;
	}

	float _scroll;
	List<Sprite> _spriteList = new List<Sprite>();
	List<GameObject> _fieldImageObjList = new List<GameObject>();
}
