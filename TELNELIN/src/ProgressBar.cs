/*
 * Slider whose drag, move, deselect and pointer handlers have empty bodies, so the base Slider's
 * handling of those events never runs and its value is left to be set by code.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ProgressBar : UnityEngine.UI.Slider
{
    public override void OnDrag(PointerEventData eventData)
    {

    }

    public override void OnMove(AxisEventData eventData)
    {

    }

    public override void OnDeselect(BaseEventData eventData)
    {

    }

    public override void OnPointerDown(PointerEventData eventData)
    {

    }

    public override void OnPointerUp(PointerEventData eventData)
    {

    }

    public override void OnPointerExit(PointerEventData eventData)
    {

    }

    public override void OnPointerEnter(PointerEventData eventData)
    {

    }
}
