/*
 * Stores a camera mode and snaps the transform for it. StationStart places the camera at (-10,
 * 1.5, 8), turned 90 degrees to face +x; Track places it at (0, 1.7, 7), tilted 6.25 degrees down;
 * None leaves the pose unchanged.
 */
using UnityEngine;
using Framework;

public class goTrackMainCameraCtrl : goBehaviourBase {
    public enum eCameraType{
        None,
        StationStart,
        Track,
    }

	private eCameraType _cameraType;
	private Camera _camera;

    public virtual void Start()
    {
        _camera = GetComponent<Camera>();
    }

	public virtual void Update()
	{
	}

	public void SetCameraType(eCameraType type)
	{
		this._cameraType = type;

		switch (type) {
		case eCameraType.StationStart:{
                transform.localPosition = new Vector3(-10.0f,1.5f,8.0f);
                transform.localRotation = Quaternion.Euler (new Vector3 (0.0f, 90.0f, 0.0f));
			}
			break;
		case eCameraType.Track:{
				transform.localPosition = new Vector3(0.0f,1.7f,7.0f);
				transform.localRotation = Quaternion.Euler (new Vector3 (6.25f, 0.0f, 0.0f));
			}
			break;

		}
	}
}
