/*
 * A MonoBehaviour with one static SanpShot method, which has no effect when called.
 */
using UnityEngine;

public class goImgController : MonoBehaviour {
    public static void SanpShot() {
    }
}
