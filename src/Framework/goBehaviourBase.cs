using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Base of all go* behaviours.
    /// </summary>
    public class goBehaviourBase : MonoBehaviour
    {
    }
}
