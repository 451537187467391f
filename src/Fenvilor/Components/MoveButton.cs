/*
 * Shifts a target object while the pointer is held on this object and puts it back on release,
 * giving a pressed look. Awake records where the target rests, using the RectTransform anchored
 * position when the target has one. It then registers PointerDown and PointerUp entries on the
 * required EventTrigger, and these call OnDown and OnUp.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fenvilor.Components
{
    [RequireComponent(typeof(EventTrigger))]
    public class MoveButton : MonoBehaviour
    {
        [SerializeField]
        GameObject target;

        [SerializeField]
        Vector3 diffPosition;

        Vector3 targetPosition;

        Vector2 targetAnchorePosition;

        RectTransform recttrans;

        EventTrigger trigger;

        private void Awake()
        {
            // The localPosition is captured for every target, but it is only used when the target
            // has no RectTransform.
            targetPosition = target.transform.localPosition;
            recttrans = target.GetComponent<RectTransform>();
            if (recttrans != null)
            {
                targetAnchorePosition = recttrans.anchoredPosition;
            }

            trigger = GetComponent<EventTrigger>();
            //Pointer Down
            var entryDown = new EventTrigger.Entry();
            entryDown.eventID = EventTriggerType.PointerDown;
            entryDown.callback.AddListener((data) => { OnDown(); });
            trigger.triggers.Add(entryDown);

            //Pointer Up
            var entryUp = new EventTrigger.Entry();
            entryUp.eventID = EventTriggerType.PointerUp;
            entryUp.callback.AddListener((data) => { OnUp(); });
            trigger.triggers.Add(entryUp);
        }

        public void OnDown()
        {
            if (recttrans != null)
            {
                // Only the x and y of diffPosition apply here: a rest position (100, 40) with a
                // diff of (0, -5, 3) gives (100, 35).
                recttrans.anchoredPosition = targetAnchorePosition + new Vector2(diffPosition.x, diffPosition.y);
            }
            else
            {
                target.transform.localPosition = targetPosition + diffPosition;
            }
        }

        public void OnUp()
        {
            if (recttrans != null)
            {
                // The position recorded in Awake is restored instead of subtracting the offset, so
                // several presses without a release never add up.
                recttrans.anchoredPosition = targetAnchorePosition;
            }
            else
            {
                target.transform.localPosition = targetPosition;
            }
        }
    }
}
