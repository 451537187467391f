/*===============================================================
 
  長押し判定スクリプト
 
 ===============================================================*/

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 使い方：ロングプレス判定させたいUIのImageコンポーネントについているGameObjectにアタッチする
public class UGUILongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	//押し中であるかどうかのフラグ
	public bool _pressed { get; private set; }

	/*===============================================================
	
	  Updateメソッド
	
	===============================================================*/
	void Update()
	{
		//押し中だったら
		if (_pressed)
		{
			//ロングプレス時に呼び出されるメソッドを呼び出す
			_onLongPress.Invoke();
		}
	}

	/*===============================================================
	
	  押したときに呼ばれるメソッド
	
	===============================================================*/
	public void OnPointerDown(PointerEventData _eventData)
	{
		//押し中フラグをtrueにしてロングプレス判定を行う
		_pressed = true;

		// The handlers fire once on the press itself, and Update then invokes them again every
		// frame until release, so there is no minimum hold time before the first call.
		_onLongPress.Invoke();
	}

	/*===============================================================
	
	  離したときに呼ばれるメソッド
	
	===============================================================*/
	public void OnPointerUp(PointerEventData _eventData)
	{
		//押し中フラグをfalseにしてロングプレス判定を行わないようにする
		_pressed = false;
	}

	/*===============================================================
	
	  Inspectorビューにロングプレス時に呼び出すメソッドを表示させる設定
	
	===============================================================*/
	public UnityEngine.Events.UnityEvent _onLongPress = new UnityEngine.Events.UnityEvent();

	//ロングプレスされたときに呼び出されるメソッド
	public void LongPress() { }
}// UGUILongPress class
