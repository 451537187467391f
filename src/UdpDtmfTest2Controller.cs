using UnityEngine;
using UnityEngine.UI;
using Fenvilor.DTMF;
using Fenvilor.Udp;
using static goDTMFAnalysis;

public class UdpDtmfTest2Controller : MonoBehaviour {

	[SerializeField]
	private RawImage image;

	private Texture2D texture;

	void Awake() {
		// A 1x1 placeholder; LoadImage resizes it to each received image.
		texture = new Texture2D (1, 1, TextureFormat.RGB24, false);
		image.texture = texture;
	}

	// Use this for initialization
	void Start () {
		DTMFHelper.Instance.OnTrig += (e) => {
			Debug.Log("OnTrig:" + e);
		};

		DTMFHelper.Instance.Ready (() => {
			
		});

		// Run is called without waiting for Ready, unlike DTMFTestController.
		DTMFHelper.Instance.Run();

		UdpHelper.Instance.Connect (() => {
			// Each packet is treated as one complete encoded image; errors are logged.
			UdpHelper.Instance.StartRecieve((obj) =>{
				texture.LoadImage(obj);
				texture.Apply();
			}, (ex) => {
				Debug.LogError(ex.Message);
			});
		}, (ex) => {
			Debug.LogError(ex.Message);
		});

	}
}
