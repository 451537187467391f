/*
 * Starts and ends recording through a VideoRecordHelper from a UI toggle; at Start, the helper's
 * WriteRecord is subscribed to UdpHelper's OnRecieved event.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenvilor.Udp;

public class MovieSaveTest : MonoBehaviour {

	VideoRecordHelper helper;

	bool isSave = false;

	void Start(){
		helper = new VideoRecordHelper ();

		UdpHelper.Instance.OnRecieved += helper.WriteRecord;
	}

	// 録画ON/OFF
	public void OnMovieSave(Toggle toggle){

		if (toggle.isOn) {
			helper.InitRecord ();
		} else {
			helper.CloseRecord ();
		}
	}

}
