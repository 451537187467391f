/*
 * A MonoBehaviour with static Init, Destroy and SnapShot methods, none of which has any effect
 * when called.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class SnapShotPluginObject : MonoBehaviour
{
    public static void Init() {
    }

    public static void Destroy() {
    }

    public static void SnapShot() {
    }
}
