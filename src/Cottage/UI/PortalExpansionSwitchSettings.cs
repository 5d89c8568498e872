using UnityEngine;

namespace Cottage.UI
{
    /// <summary>
    /// Sits above the expansion buttons; they stay locked for animationDuration after a switch.
    /// </summary>
    public class PortalExpansionSwitchSettings : MonoBehaviour
    {
        public float animationDuration;
    }
}
