/*
 * Decides which cockpit UI objects stay in use and where the jpegImage and lightImage sit. Start
 * prunes driverUIObj and windowUIObj once, based on the active scene and the PlayerData switches.
 * Init subscribes DriverUI to the model's camera-change event. That handler shows one list and
 * hides the other, then repositions both images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CockpitView : MonoBehaviour
{
    [SerializeField]
    List<GameObject> driverUIObj;
    [SerializeField]
    List<GameObject> windowUIObj;
    [SerializeField]
    RawImage jpegImage;
    [SerializeField]
    Image lightImage;

    ControlModeModel controlModel;

    void Start()
    {
        var activeScene = SceneManager.GetActiveScene();
        // Both removals are skipped in the MortormanMode scene. Otherwise they run in this order.
        // RemoveDriverUI keeps only cockpitImage and SpeedMeter, and RemoveDrivingSheetUI then
        // drops those two, so if both apply, driverUIObj ends empty.
        if (activeScene.name != Scenes.MortormanMode && PlayerData.Instance.GetMasconMode() == PlayerData.SwitchSelect.ON)
        {
            RemoveDriverUI();
        }
        if (SceneManager.GetActiveScene().name != Scenes.MortormanMode && PlayerData.Instance.GetDrivingSheet()== PlayerData.SwitchSelect.OFF)
        {
            RemoveDrivingSheetUI();
        }
    }

    public void Init(ControlModeModel model)
    {
        controlModel = model;
        controlModel.ActionCameraChange += DriverUI;
        SetImagePosition(model.IsDrivingCamera());
    }

    /// <summary>
    /// 独立型専用。運転室UI撤去。
    /// </summary>
    void RemoveDriverUI()
    {
        var cockpitUiCount = driverUIObj.Count;
        // Entries are gathered first and removed afterwards, because removing inside the indexed
        // loop would shift the remaining indices and skip items.
        List<GameObject> removeObjList = new List<GameObject>();
        for (int i = 0; i < cockpitUiCount; i++)
        {
            if (driverUIObj[i].name.Equals("cockpitImage") || driverUIObj[i].name.Equals("SpeedMeter"))
            {
                continue;
            }
            removeObjList.Add(driverUIObj[i]);
            driverUIObj[i].SetActive(false);
        }

        foreach (GameObject removeObj in removeObjList)
        {
            foreach (GameObject driverObj in driverUIObj)
            {
                if (removeObj.Equals(driverObj))
                {
                    // List.Remove deletes only the first equal entry, and the break stops the
                    // inner foreach right after the list changes, which avoids enumerating a
                    // modified collection.
                    driverUIObj.Remove(driverObj);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 操作パネル削除
    /// </summary>
    private void RemoveDrivingSheetUI()
    {
        List<GameObject> removeObjList = new List<GameObject>();
        //driverUIObjから操作パネルを削除
        for (int i = 0; i < driverUIObj.Count; i++)
        {
            if (driverUIObj[i].name.Equals("cockpitImage")|| driverUIObj[i].name.Equals("SpeedMeter"))
            {
                removeObjList.Add(driverUIObj[i]);
            }
        }
        //非表示
        foreach (GameObject removeObj in removeObjList)
        {
            foreach (GameObject driverObj in driverUIObj)
            {
                if (removeObj.Equals(driverObj))
                {
                    driverObj.SetActive(false);
                    driverUIObj.Remove(driverObj);
                    break;
                }
            }
        }
        //窓表示UIを削除し非表示
        windowUIObj[0].SetActive(false);
        windowUIObj.RemoveAt(0);
    }

    // 運転台表示切替
    void DriverUI(bool flag)
    {
        // A true flag shows every remaining driver object and hides every window object, and false
        // does the reverse.
        foreach (var item in driverUIObj)
        {
            item.SetActive(flag);
        }
        foreach (var item in windowUIObj)
        {
            item.SetActive(!flag);
        }

        SetImagePosition(flag);
    }

    void SetImagePosition(bool flag)
    {
        float posY = 0;
        // posY is 119 only when the flag is true and the driving sheet is ON. With the sheet ON
        // but flag false, it stays 0.
        if(flag && PlayerData.Instance.GetDrivingSheet() == PlayerData.SwitchSelect.ON)
        {
            posY = 119;
        }
        jpegImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, posY, 0);

        SetLightPosition();
    }

    void SetLightPosition()
    {
        float posY = 0;
        // Unlike the jpegImage, this offset ignores the camera flag: 197 whenever the driving
        // sheet is ON, otherwise 0.
        if (PlayerData.Instance.GetDrivingSheet() == PlayerData.SwitchSelect.ON)
        {
            posY = 197;
        }
        var pos = new Vector3(0, posY, 0);
        lightImage.GetComponent<RectTransform>().anchoredPosition3D = pos;
    }

}
