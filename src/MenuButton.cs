/*
 * Gives a menu button its pressed effect: OnDown lowers the mask object 10 units below the
 * position captured in Awake, and OnUp restores that exact position.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
    [SerializeField]
    GameObject mask;

    Vector3 maskPosition;

    private void Awake()
    {
        maskPosition = mask.transform.localPosition;
    }

    public void OnDown()
    {
        mask.transform.localPosition = new Vector3(
            maskPosition.x,
            maskPosition.y - 10.0f,
            maskPosition.z
        );

    }

    public void OnUp()
    {
        mask.transform.localPosition = maskPosition;
    }

}
