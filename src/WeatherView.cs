using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 天候表示部: the current weather, shown only with the Weather option on.
/// </summary>
public class WeatherView : MonoBehaviour
{
	[SerializeField]
	Text weatherText;

	public void Init (ControlModeModel model)
	{
		model.AddActionWeatherListener (SetWeather);
		model.AddActionWeatherVisibleListener (CheckVisible);
		CheckVisible ();
	}

	void SetWeather (string weather)
	{
		weatherText.text = weather;
	}

	void CheckVisible ()
	{
		gameObject.SetActive (PlayerData.Instance.GetWeatherChange () == PlayerData.SwitchSelect.ON);
	}
}
