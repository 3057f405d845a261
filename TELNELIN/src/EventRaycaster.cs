using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Graphic raycaster that also hands the hits of a left-button release to the current room's event
/// manager before passing them on to the event system.
/// </summary>
public class EventRaycaster : GraphicRaycaster 
{
    private List<RaycastResult> newHits = new List<RaycastResult>();

    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
    {
        //Clear the filtered list so that we don't append to it. The engine expects us to fill this list with the new contents.
        newHits.Clear();

        base.Raycast(eventData, newHits);

        // True only on the frame the button is released, so the room sees each tap once rather
        // than every frame the pointer is over something.
        if (Input.GetMouseButtonUp(0))
        {
            if(World.instance && World.instance.currentRoom && World.instance.currentRoom.eventManager)
            {
                World.instance.currentRoom.eventManager.ApplyTappedObjectList(newHits);
            }
            else
            {
                Debug.LogError("Event raycaster couldn't find the event manager!");
            }
        }
        // Hits are appended after forwarding, so the event system still receives the same results
        // as the base raycaster.
        resultAppendList.AddRange(newHits);
    }
}
