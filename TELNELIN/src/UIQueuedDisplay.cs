using UnityEngine;

/// <summary>
/// A queued in, show all, skip, queued out, complete display helper.
/// </summary>
public class UIQueuedDisplay : MonoBehaviour
{
    // ================================================================================================================
    // enums ----------------------------------------------------------------------------------------------------------

    private enum State
    {
        /// <summary>
        /// Each queued object runs Intro, then Display (CanSkipDisplay once the minimum time has
        /// passed), then Outro, then moves to the next object; Complete is reached after the last
        /// one.
        /// </summary>
        Intro,
        Outro,
        Display,
        CanSkipDisplay,
        Complete,
    }

    // ---------------------------------------------------------------------------------------------------------- enums



    // ================================================================================================================
    // member variables -----------------------------------------------------------------------------------------------

    private State   m_State                     = State.Intro;  /// The current state of this display.
    /// <summary>
    /// Reset to zero on every state change, except when Display moves to CanSkipDisplay, where it
    /// keeps counting toward the maximum.
    /// </summary>
    private float   m_DisplayTimer              = 0f;           /// A general purpose timer that pegs the current state
                                                                /// for a specific time period.

    [SerializeField]
    private GameObject[] m_Queue                = null;         /// The fifo collection of GameObjects to iterate and show.
    /// <summary>
    /// -1 means nothing has been shown yet, so Next has no previous object to hide.
    /// </summary>
    private int     m_CurrentIndex              = -1;           /// The index of object in the queue to show.

    [SerializeField]
    private float   m_IntroLength               = 0.5f;         /// The time it takes to transition from intro to display.
    [SerializeField]
    private float   m_OutroLength               = 0.5f;         /// The time it takes to transition from display to outro.

    [SerializeField]
    private float   m_MaxDisplayLength          = 2f;           /// The max length of time to show the queued object.
    [SerializeField]
    private float   m_MinDisplayLength          = 2f;           /// The min length of time to show the queued object.

    // ----------------------------------------------------------------------------------------------- member variables



    // ================================================================================================================
    // accessors ------------------------------------------------------------------------------------------------------

    public bool     IsComplete                  { get { return m_State == State.Complete; } }

    // ------------------------------------------------------------------------------------------------------ accessors



    // ================================================================================================================
    // mono methods ---------------------------------------------------------------------------------------------------

    private void Awake()
    {
        // Shows the first object in Awake; with an empty queue the display becomes Complete
        // straight away.
        Next();
    }

    private void Update()
    {
        switch (m_State)
        {
            case State.Intro: { UpdateIntro(); } break;
            case State.Outro: { UpdateOutro(); } break;
            case State.CanSkipDisplay:
            // Both display states share one update; skipping is only allowed once the minimum
            // display time has passed.
            case State.Display: { UpdateDisplay(m_State == State.CanSkipDisplay); } break;
            case State.Complete: { UpdateComplete(); } break;
        }
    }

    // ---------------------------------------------------------------------------------------------------- mono methods



    // ================================================================================================================
    // class methods --------------------------------------------------------------------------------------------------

    private void UpdateIntro()
    {
        m_DisplayTimer += Time.deltaTime;
        if (m_DisplayTimer >= m_IntroLength)
        {
            m_DisplayTimer = 0f;
            m_State = State.Display;
        }
    }

    private void UpdateOutro()
    {
        m_DisplayTimer += Time.deltaTime;
        if (m_DisplayTimer >= m_OutroLength)
        {
            m_DisplayTimer = 0f;
            Next();
        }
    }

    private void UpdateDisplay(bool _canSkip)
    {
        m_DisplayTimer += Time.deltaTime;
        // GetMouseButton is true while the button is held, so holding it down also skips.
        if (_canSkip && Input.GetMouseButton(0))
        {
            // Setting the timer to the maximum forces the switch to Outro in the check below.
            m_DisplayTimer = m_MaxDisplayLength;
        }

        if (m_DisplayTimer >= m_MaxDisplayLength)
        {
            m_DisplayTimer = 0f;
            m_State = State.Outro;
        }
        else if (m_DisplayTimer >= m_MinDisplayLength)
        {
            m_State = State.CanSkipDisplay;
        }
    }

    private void UpdateComplete()
    {

    }

    private void Next()
    {
        if (m_CurrentIndex != -1)
        {
            // The previous object is hidden before the index moves, so at most one queued object
            // is active at a time.
            m_Queue[m_CurrentIndex].SetActive(false);
        }

        ++m_CurrentIndex;
        // Reaching the end of the queue leaves the last object hidden and stops here.
        if (m_CurrentIndex == m_Queue.Length)
        {
            m_State = State.Complete;
            return;
        }

        GameObject temp = m_Queue[m_CurrentIndex];
        temp.SetActive(true);

        m_State = State.Intro;
    }

    // -------------------------------------------------------------------------------------------------- class methods
}
