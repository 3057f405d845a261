/*
 * A ScrollRect that can be sent back to a set normalized position. Setting any return position
 * arms m_shouldReturn, and LateUpdate then moves normalizedPosition toward the target instead of
 * running the base scroll update, snapping once it is close enough. Starting a drag cancels the
 * return. onDragChange reports true when a drag starts and false when it ends.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class SelectionScrollRect : ScrollRect
    {
        [System.Serializable]
        public class OnDragChange : UnityEngine.Events.UnityEvent<bool> { }

        public OnDragChange onDragChange;

        public float horizontalReturnPosition
        {
            get
            {
                return m_targetPosition.x;
            }

            set
            {
                // Keeps the current vertical target and arms the return.
                m_targetPosition.Set(value, verticalReturnPosition);
                m_shouldReturn = true;
            }
        }

        public float verticalReturnPosition
        {
            get
            {
                return m_targetPosition.y;
            }

            set
            {
                m_targetPosition.Set(horizontalReturnPosition, value);
                m_shouldReturn = true;
            }
        }

        public Vector2 returnPosition
        {
            get
            {
                return m_targetPosition;
            }

            set
            {
                m_targetPosition = value;
                m_shouldReturn = true;
            }
        }

        private bool m_shouldReturn = false;

        private Vector2 m_targetPosition;

        /// <summary>
        /// SmoothDamp smooth time in seconds.
        /// </summary>
        private float returnElasticity = 0.04f;

        protected override void LateUpdate()
        {
            if(m_shouldReturn)
            {
                if(movementType == MovementType.Elastic)
                {
                    Vector2 position = normalizedPosition;
                    Vector2 velocity = Vector2.zero;
                    // Velocity restarts at zero every frame, so each step covers a share of the
                    // remaining distance set by the frame time. Unscaled time keeps it moving when
                    // the time scale is 0.
                    position = Vector2.SmoothDamp(position, m_targetPosition, ref velocity, returnElasticity, float.PositiveInfinity, Time.unscaledDeltaTime);
                    normalizedPosition = position;
                }
                else
                {
                    // Non-elastic movement jumps straight to the target.
                    normalizedPosition = m_targetPosition;
                }

                // Snaps once within about 0.003 in normalized units (squared distance below
                // 0.00001), ending the return and clearing scroll inertia.
                if(Vector2.SqrMagnitude(normalizedPosition - m_targetPosition) < 0.00001f)
                {
                    normalizedPosition = m_targetPosition;
                    m_shouldReturn = false;
                    velocity = Vector2.zero;
                }

                if(onValueChanged != null)
                {
                    onValueChanged.Invoke(normalizedPosition);
                }
                // Skipping base.LateUpdate keeps the normal clamping and inertia from pulling
                // against the return.
                return;
            }

            base.LateUpdate();
        }

        public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // A drag takes control from any pending return.
            m_shouldReturn = false;
            base.OnBeginDrag(eventData);
            if(onDragChange != null)
            {
                onDragChange.Invoke(true);
            }
        }

        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            if(onDragChange != null)
            {
                onDragChange.Invoke(false);
            }
        }
    }
}
