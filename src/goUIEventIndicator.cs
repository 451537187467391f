/*
 * Once, at Start, sets the sprite of the bg_image child to one of three backgrounds chosen by the
 * player's time zone from goPlayerData. A time zone other than Noon, Evening or Night leaves the
 * existing sprite in place.
 */
using UnityEngine;
using Framework;
using UnityEngine.UI;

//
//  イベント画像制御クラス
//
public class goUIEventIndicator : goBehaviourBase {

	public void Awake() {
	}

	public void Start() {
		GameObject bgObj = gameObject.FindDeep("bg_image", false, false);
		Image image = bgObj.GetComponent<Image>();
		int t = goSingletonBehaviour<goPlayerData>.Instance.GetTimeZone();
		switch( (goRouteManager.eTimeZone) t ) {
		case goRouteManager.eTimeZone.Noon:
			image.sprite = Resources.Load<Sprite>( "Event/Texture/bg00" );
			break;
		case goRouteManager.eTimeZone.Evening:
			image.sprite = Resources.Load<Sprite>("Event/Texture/bg01");
			break;
		case goRouteManager.eTimeZone.Night:
			image.sprite = Resources.Load<Sprite>("Event/Texture/bg02");
			break;
		}
	}
}
