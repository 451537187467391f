/*
 * Test scene that logs every DTMF trigger and starts the DTMF helper once it reports ready.
 */
using UnityEngine;
using Fenvilor.DTMF;
using Fenvilor.Udp;
using static goDTMFAnalysis;

public class DTMFTestController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		DTMFHelper.Instance.OnTrig += (e) => {
			Debug.Log("OnTrig:" + e);
		};

		DTMFHelper.Instance.Ready (() => {
			DTMFHelper.Instance.Run();
		});
	}
}
