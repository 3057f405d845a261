using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// Toggle that turns itself off when the pointer leaves, so it never stays on.
    /// </summary>
    public class FixedToggle : Toggle, EventSystems.IPointerDownHandler, EventSystems.IEventSystemHandler, EventSystems.IPointerExitHandler
    {
        public override void OnPointerExit( EventSystems.PointerEventData eventData )
        {
            //Reset this flag, because we absolutely won't need this.
            isOn = false;
        }

    }
}
