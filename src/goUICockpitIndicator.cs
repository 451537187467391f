/*
 * A cockpit overlay that finds its UI child objects by name once in Start and hooks button clicks
 * to light toggling, snapshots and driving-scene calls. It also exposes setters for the two light
 * images and the clock text. The child objects are kept in an array indexed by eUIObject, so every
 * later access needs Start to have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;
using System;
using System.Reflection;

public class goUICockpitIndicator: goBehaviourBase
{
  /// <summary>
  /// Indexed by the numeric value of eUIObject. Start fills it, so it is null before Start runs.
  /// </summary>
  protected GameObject[] _object;

  /// <summary>
  /// Each member name must equal the name of a descendant GameObject, because Start searches for it
  /// with ToString(). The members have the default values 0 to 12, which lets Start cast the loop
  /// index straight to this enum.
  /// </summary>
  public enum eUIObject
  {
    light00_image,
    light01_image,
    light_button,
    camera_image,
    camera_button,
    snap_image,
    snap_button,
    zone_image,
    zone_button,
    weather_image,
    weather_button,
    time_image,
    time_text,
  }

  public void Start()
  {
    System.Array arrEnumAry = Enum.GetValues(typeof(eUIObject));
	_object = new GameObject[arrEnumAry.Length];

	for(int i = 0 ; i < arrEnumAry.Length ; i++)
	{
		object arrEnumObj = arrEnumAry.GetValue(i);
		// FindDeep gets the enum name, e.g. light_button, and the result is stored at the same
		// index as that enum value.
		_object[i] = GameObjectExtensions.FindDeep(this.gameObject, arrEnumObj.ToString(), false, false);
	}

	for(int i = 0 ; i < arrEnumAry.Length ; i++)
	{
		GameObject tmp = _object[i];

		// Only the five button entries get handlers. Images and text fall through the switch
		// untouched.
		switch((eUIObject)i)
		{
		case eUIObject.light_button:
		{
			Button button = tmp.GetComponent<Button>();
			button.onClick.AddListener(() => {
				// Toggles against the cached flag, not the images' current active state.
				SetLight(!_lightEnable);
			});
		}
		break;
		case eUIObject.camera_button:
		{
			Button button = tmp.GetComponent<Button>();
			button.onClick.AddListener(() => {      
				// The scene singleton is fetched on every click, so the click does nothing while
				// no goDrivingScene instance exists.
				goDrivingScene scene = goSingletonBehaviour<goDrivingScene>.Instance;
				if(scene != null){
					scene.SetCameraType(-1);
				}
			});
		}
		break;
		case eUIObject.snap_button:
		{
			Button button = tmp.GetComponent<Button>();
			button.onClick.AddListener(() => {      
				SnapShotPluginObject.SnapShot();
			});
		}
		break;
		case eUIObject.zone_button:
		{
			Button button = tmp.GetComponent<Button>();
			button.onClick.AddListener(() => {      
				goDrivingScene scene = goSingletonBehaviour<goDrivingScene>.Instance;
				if(scene != null){
					scene.SetTimeZone(-1);
				}
			});
		}
		break;
		case eUIObject.weather_button:
		{
			Button button = tmp.GetComponent<Button>();
			button.onClick.AddListener(() => {      
				goDrivingScene scene = goSingletonBehaviour<goDrivingScene>.Instance;
				if(scene != null){
					scene.SetWeather(-1);
				}
			});
		}
		break;
		}
	}

	// Leaves both light images hidden and _lightEnable false, so the first light_button click
	// turns them on.
	SetLight (false);
  }

  /// <summary>
  /// Binds every active Button in the scene, not only children, to a method of this class named
  /// after the button plus _ONCLICK. Both names are upper-cased, so case is ignored; e.g. a button
  /// named snap_button binds to a method named Snap_Button_OnClick. Static, instance, public and
  /// non-public methods are searched, the first match wins, and it is invoked with no arguments, so
  /// it must take no parameters.
  /// </summary>
  private void setButtonClickHandler()
  {
    Button[] buttons = FindObjectsOfType<Button>();

    //ボタンの名前に対応したクリック処理のメソッドを呼ぶイベントハンドラを登録
    BindingFlags bindingFlags =
      BindingFlags.Default
      | BindingFlags.Static
      | BindingFlags.Instance
      | BindingFlags.Public
      | BindingFlags.NonPublic
      ;

    MethodInfo[] allMethodInfo = GetType().GetMethods(bindingFlags);

    foreach(Button button in buttons)
    {
      var targetMethodName = button.name.ToUpper() + "_ONCLICK";

      MethodInfo targetMethodInfo = null;
      foreach(MethodInfo curMethod in allMethodInfo)
      {
        if (curMethod.Name.ToUpper()!=targetMethodName ) continue;
        //見つかった
        button.onClick.AddListener(() => { curMethod.Invoke(this, null); });
        //イベントハンドラの登録完了メッセージ
        Debug.Log("クリックのイベントハンドラを登録しました name=" + button.name);
        break;
      }

    }
  }

  /// <summary>
  /// Starts true, but Start sets it to false through SetLight.
  /// </summary>
  private bool _lightEnable = true;
  public void SetLight(bool enable)
  {
    if (enable) {
		_object[(int)eUIObject.light00_image].SetActive(true);
		_object[(int)eUIObject.light01_image].SetActive(true);
    }
    else
    {
		_object[(int)eUIObject.light00_image].SetActive(false);
		_object[(int)eUIObject.light01_image].SetActive(false);
    }
    _lightEnable = enable;
  }


  public void SetTime(DateTime dateTime)
  {
	Text text = this._object [(int)eUIObject.time_text].GetComponent<Text>();
	// 24-hour format, e.g. 13:05:09.
	text.text = dateTime.ToString ("HH:mm:ss");
  }
}
