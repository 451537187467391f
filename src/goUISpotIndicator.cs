/*
 * Shows a scenic spot picture and its name label. As the view scrolls, it slides the picture
 * sideways and moves the background textures the opposite way. Awake loads the name sprite sheet
 * and collects the child Images that have their own material. Start finds the picture and name
 * objects, so Scroll and ChangeSpot need both Awake and Start to have run. ChangeSpot swaps both
 * sprites and puts the picture position and texture offsets back to their starting values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Framework;

//
//  スポット画像制御クラス
//
public class goUISpotIndicator : goBehaviourBase {
	public enum eSpot {
		StarrySky,
		Iwate,
		Bandai,
		LakeTazawa,
		Zao,
		Tanigawadake,
		MatsumotoCastle,
		FujiMountain,			//  富士山
		FiveStoryPagoda,		//  五重塔
		MiyajimaTorii,			//  厳島鳥居
		Sakurajima,
		Aso,
		TokyoTower,
		TerracedRiceFields,
		OsakaCastle,
	};

	private Sprite[] _spotNameImageSpr;
	private GameObject _spotImageObj;
	private Vector3 _defSpotImagePos;
	private Image _spotImage;
	private GameObject _spotNameImageObj;
	private Image _spotNameImage;

	public void Awake() {
		_spotNameImageSpr = Resources.LoadAll<Sprite>("Texture/Spot/spot_name00");
		Image[] images = gameObject.GetComponentsInChildren<Image>();
		// Only images with their own material are kept, because Scroll writes a texture offset to
		// each material and the shared default one must stay as it is.
		for( int i=0; i<images.Length; i++) {
			Material material = images[i].material;
			if( material != images[i].defaultMaterial ) {
				_imageList.Add( images[i] );
			}
		}
	}

	public void Start() {
		_spotImageObj = gameObject.FindDeep("spot_image", true, false);
		_spotImage = _spotImageObj.GetComponent<Image>();
		_defSpotImagePos = _spotImageObj.transform.localPosition;

		_spotNameImageObj = gameObject.FindDeep("spotname_image", true, false);
		_spotNameImage = _spotNameImageObj.GetComponent<Image>();
	}

	public void Scroll( float value ) {
		Vector3 pos = _spotImageObj.transform.localPosition;
		pos.x += value;
		_spotImageObj.transform.localPosition = pos;

		// The texture offset moves opposite to the picture: Scroll(3) moves the picture +3 and the
		// offset x by -3, and that offset goes to every kept material.
		_bgOfs.x -= value;

		foreach( Image image in _imageList ) {
			image.material.SetTextureOffset( "_MainTex", _bgOfs );
		}
	}

	public void ChangeSpot( eSpot spot ) {
		string path = "Texture/Spot/spot";
		// File names count from 1 with two digits, so StarrySky (0) loads spot01 and OsakaCastle
		// (14) loads spot15. The name sprite uses the zero-based value as its index into the
		// sheet.
		path += string.Format( "{0:00}", (int)spot+1 );
		_spotImage.sprite = Resources.Load<Sprite>(path);
		_spotNameImage.sprite = _spotNameImageSpr[(int)spot];
		_spotImageObj.transform.localPosition = _defSpotImagePos;
		_bgOfs = Vector2.zero;
		foreach( Image image in _imageList ) {
			image.material.SetTextureOffset( "_MainTex", _bgOfs );
		}
	}

	protected Vector2 _bgOfs = Vector2.zero;
	protected List<Image> _imageList = new List<Image>();
}
