/*
 * Creates one child GameObject per listed type name under this object, zeroes its local position
 * and rotation, and attaches the component whose type is looked up by that name.
 */
using Framework;
using UnityEngine;

public class goCreateInstance : goBehaviourBase 
{
    //シーン遷移の度にDestroyされないようにする
    string[] aInstanceName = {"Framework.goFadeManager" ,
        "goPlayerData",
        };

	// Use this for initialization
	void Start ()
    {
        foreach (string str in aInstanceName)
        {
            GameObject obj = new GameObject(str);
            obj.transform.SetParent(transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;

            System.Type scriptType = System.Type.GetType(str);
            obj.AddComponent(scriptType);
        }
	}
}
