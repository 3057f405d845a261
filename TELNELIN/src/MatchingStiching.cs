/*
 * Runs a timed color-matching minigame. Setup spawns five colored spools and three swatches, the
 * player holds a spool by touch and taps the front swatch, and a color match raises the score,
 * spawns the next swatch and starts a leftward slide of the swatch row. Swatches sit in a FIFO
 * queue whose head is the only tappable one. OnMatchMade starts a timer that UpdateTransition runs
 * down, and OnMatchMadeTransitionComplete then destroys the head and snaps the row back to x 0.
 * Each frame Update handles input and the clock while the round runs, animates the score bar and
 * slide, then checks for a win at the score goal or a loss when the clock truncates to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MatchingStiching : MonoBehaviour
{
    // *
    // * variables

    // editor set (objs)
    public GameObject SpoolRoot;
    public GameObject SwatchRoot;
    public GameObject SpoolPrefab;
    public GameObject SwatchPrefab;
    /// <summary>
    /// Shown only while a spool is held or just released; UpdateGame switches it on and off each
    /// frame.
    /// </summary>
    public SpriteLine LineRenderer;
    public Text TimeLeftText;
    public RectTransform ScoreBar;
    public MatchingResultScreen ResultScreen;

    // end-of-game state vars
    bool    m_IsFinished = false;
    bool    m_IsVictory = false;

    // const/consistent display vars
    int      m_NumStartSpools = 5;
    int      m_MaxVisibleSwatches = 3;
    /// <summary>
    /// Spool i is colored PossibleColors[i] and swatches draw random indices below
    /// m_NumStartSpools, so the array needs at least that many entries for matches to be possible.
    /// </summary>
    public Color[]  PossibleColors = new Color[5];

    // score display vars
    float   m_PrevScoreRise = 0f;
    /// <summary>
    /// Displayed fill fraction of the score bar in 0..1; m_PrevScoreRise is the fraction the
    /// current rise started from.
    /// </summary>
    float   m_CurrScoreRise = 0f;
    float   m_ScoreRiseTimer = 0f;
    /// <summary>
    /// Setup overwrites this with 15; it is both the win score and the cap on how many swatches are
    /// ever created.
    /// </summary>
    public int     m_ScoreNeeded = 15;
    /// <summary>
    /// Seconds left, counted down only after the first spool drag; the text truncates, so 30.9
    /// reads 0:30 until 0.9 s have passed.
    /// </summary>
    public float   GameDuration = 30.9f;
    public float   ScoreRiseDuration = 0.125f;

    // active scene object vars
    bool    m_Countdown = false;
    /// <summary>
    /// Live swatches in spawn order; the head is the front swatch and the only one OnSwatchPressed
    /// accepts.
    /// </summary>
    Queue<MatchingSwatch> m_Swatches = new Queue<MatchingSwatch>();
    /// <summary>
    /// Source of each new SwatchIndex; because it only grows, a swatch's id equals the score at
    /// which it becomes the front.
    /// </summary>
    int     m_NumSwatchesCreated = 0;

    // score vars
    int     m_ScoreCurrent = 0;

    // swatch fade vars
    public float       SwatchFadeDuration = 0.25f;
    public float       SwatchMoveDuration = 0.5f;

    // swatch move vars
    float   m_SwatchMovePrevX = 0f;
    /// <summary>
    /// The slide lerps the row from prev to next x while the timer counts down from
    /// SwatchMoveDuration; a nonzero timer means InTransition.
    /// </summary>
    float   m_SwatchMoveNextX = 0f;
    float   m_SwatchMoveTimer = 0f;

    // prevent immediately duplicate stich color
    int     m_PrevSwatchColor = -1;

    // selectiong vars
    bool        m_SpoolSelected = false;
    /// <summary>
    /// After a swatch tap clears m_SpoolSelected, this stays set for one frame so UpdateGame draws
    /// the line once more before clearing it.
    /// </summary>
    GameObject  m_CurrentSpool = null;

    // source of truth
    public enum StichColor
    {
        None = 0,
        One,
        Two,
        Three,
        Four,
        Five
    }

    // *
    // * properties

    public int Score
    {
        // Restarts the bar animation from the fraction currently shown, so each ++Score produces a
        // rise lasting ScoreRiseDuration.
        set
        {
            m_ScoreCurrent = value;

            m_PrevScoreRise = m_CurrScoreRise;
            m_ScoreRiseTimer = ScoreRiseDuration;
        }
        get
        {
            return m_ScoreCurrent;
        }
    }

    // *
    // * init

    public void Setup()
    {
        // Resets every per-round value so the component can be replayed after Breakdown; the score
        // goal and duration are set to fixed values here, replacing inspector values.
        m_NumSwatchesCreated = 0;
        m_ScoreCurrent = 0;
        m_ScoreNeeded = 15;
        GameDuration = 30.9f;
        m_IsFinished = false;
        m_IsVictory = false;
        m_SwatchMovePrevX = 0f;
        m_SwatchMoveNextX = 0f;
        m_SwatchMoveTimer = 0f;
        m_Countdown = false;
        m_SpoolSelected = false;
        m_CurrentSpool = null;
        m_PrevSwatchColor = -1;

        // Earlier slides move the row left, so its x goes back to 0 before new swatches are added.
        SetSwatchRootX( 0f );

        // create initial scene objects
        for ( int i = 0; i < m_NumStartSpools; ++i )
            SpawnSpool( i, PossibleColors[ i ] );

        // Creates swatches with ids 0, 1 and 2; with score 0 as the front index they come out at
        // alpha 1 with outline, 0.7 and 0.5.
        for ( int i = 0; i < m_MaxVisibleSwatches; ++i )
            SpawnSwatch();
    }

    public void SetSwatchRootX( float _posX )
    {
        Vector3 pos = SwatchRoot.transform.localPosition;
        pos.x = _posX;
        SwatchRoot.transform.localPosition = pos;
    }

    public void Breakdown()
    {
        // destroy left over child objects
        Transform[] childList = SpoolRoot.GetComponentsInChildren< Transform >();
        foreach ( Transform child in childList )
        {
            if ( !SpoolRoot.transform.IsChildOf( child.transform ) )
                GameObject.Destroy( child.gameObject );
        }

        childList = SwatchRoot.GetComponentsInChildren< Transform >();
        foreach ( Transform child in childList )
        {
            if ( !SwatchRoot.transform.IsChildOf( child.transform ) )
                GameObject.Destroy( child.gameObject );
        }   
    }

    public void DisplayResultsScreen()
    {
        // Sets the result text, then destroys every remaining swatch and empties the queue before
        // the panel is shown.
        if ( m_IsVictory )
        {
            ResultScreen.TitleText.text = "YOU WIN!";
            ResultScreen.DescriptionText.text = "Credits x10 XP x5";
        }
        else
        {
            ResultScreen.TitleText.text = "YOU LOSE!";
            ResultScreen.DescriptionText.text = "You still get XP and credits though! That amount will be determined at a later date";
        }

        foreach ( var swatch in m_Swatches )
            RemoveSwatch( swatch.gameObject );
        m_Swatches.Clear();

        ResultScreen.gameObject.SetActive( true );
    }

    // -
    // - spawn methods

    public void SpawnSpool( int _index, Color _color )
    {
        var obj = GameObject.Instantiate( SpoolPrefab );

        obj.transform.SetParent( SpoolRoot.transform );
        // SetParent keeps the world transform by default, so scale is reset to one after moving
        // under the root.
        obj.transform.localScale = Vector3.one;

        Image img = obj.GetComponent< Image >();
        if ( img != null )
            img.color = _color;

        MatchingSpool spool = obj.GetComponent< MatchingSpool >();
        // Gives the spool its back-reference to this game.
        spool.GameRoot = this;
    }

    public void SpawnSwatch()
    {
        //spawn
        var obj = GameObject.Instantiate( SwatchPrefab );

        obj.transform.SetParent( SwatchRoot.transform );
        obj.transform.localScale = Vector3.one;

        Image img = obj.GetComponent< Image >();
        if ( img != null )
            img.color = GetRandomPossibleColor();

        MatchingSwatch swatch = obj.GetComponent< MatchingSwatch >();
        // Post-increment: the first swatch gets id 0, the second 1, and so on.
        swatch.SwatchIndex = m_NumSwatchesCreated++;
        swatch.GameRoot = this;
        // Uses the score as the front index so opacity and outline follow queue position at once;
        // the 0.01 s fade makes the change near-instant.
        swatch.Fade( 0.01f, m_ScoreCurrent );
        m_Swatches.Enqueue( swatch );
    }

    public Color GetRandomPossibleColor()
    {
        // Rerolls until the index differs from the previous swatch's, so two consecutive swatches
        // never share a color; this needs at least two colors to finish.
        int index = 0;
        do
        {
            index = Random.Range( 0, m_NumStartSpools );
        } while ( index == m_PrevSwatchColor );

        m_PrevSwatchColor = index;
        return PossibleColors[ index ];
    }

	// -
    // - input methods

    public void OnSpoolPressed( GameObject _spool )
    {
        // Held until the finger lifts (see UpdateGame) or a swatch tap is judged.
        m_SpoolSelected = true;
        m_CurrentSpool = _spool;
    }

    /// <summary>
    /// A tap is judged only if a spool is held, the tapped swatch is the queue head, the round is
    /// running and no slide is in progress; a hit or a miss both drop the held spool, and a miss
    /// costs nothing else.
    /// </summary>
    public void OnSwatchPressed( GameObject _swatch )
    {
        // check if swatch is front swatch
        if ( m_SpoolSelected &&
             IsFrontSwatch( _swatch ) &&
             !m_IsFinished &&
             !InTransition() )
        {
            // check spool match
            if ( SpoolMatchSwatch( m_CurrentSpool, _swatch ) )
            {
                Debug.Log("[MatchingStiching]::Successful match!");
                OnMatchMade();
                m_SpoolSelected = false;
            }
            else
            {
                Debug.Log("[MatchingStiching]::Failed to match...");
                m_SpoolSelected = false;
            }
        }
    }
    public bool IsFrontSwatch( GameObject _swatch )
    {
        // Compares ids rather than objects; Queue.Peek throws on an empty queue.
        return _swatch.GetComponent< MatchingSwatch >().SwatchIndex == m_Swatches.Peek().SwatchIndex;
    }

    public bool SpoolMatchSwatch( GameObject _spool, GameObject _swatch )
    {
        // Compares the two Image colors, both copied from entries of PossibleColors.
        Color spoolColor  = _spool.GetComponent< Image >().color;
        Color swatchColor = _swatch.GetComponent< Image >().color;

        return swatchColor == spoolColor;
    }

    public void RemoveSwatch( GameObject _swatch )
    {
        Destroy( _swatch );
    }

    /// <summary>
    /// Spawning stops once m_ScoreNeeded swatches exist: with 15, ids 0 to 14 are created and the
    /// 15th match ends the round with none left.
    /// </summary>
    public void OnMatchMade()
    {
        // increase current score
        ++Score;

        // spawn new item
        if ( m_NumSwatchesCreated != m_ScoreNeeded )
            SpawnSwatch();

        // begin transition
        //  fade current front swatch
        //  move swatch root x by swatch plus EXTRA mount
        m_SwatchMovePrevX = SwatchRoot.transform.localPosition.x;
        // Slides left by one swatch width plus spacing, e.g. from x 0 the target is -232.
        m_SwatchMoveNextX = m_SwatchMovePrevX - 200f - 32f; // swatch size + extra
        m_SwatchMoveTimer = SwatchMoveDuration;

        // get prev.SwatchIndex to get final value
        int index = m_Swatches.Peek().SwatchIndex + 1;
        // The new front id is the head's id plus one; every queued swatch refades toward it, so
        // the head goes to 0, the next to 1 with outline, the one after to 0.7 and the rest to
        // 0.5.
        foreach ( MatchingSwatch swatch in m_Swatches )
            swatch.Fade( SwatchFadeDuration, index );
    }

    public bool InTransition()
    {
        return m_SwatchMoveTimer > 0f;
    }

    /// <summary>
    /// Ends a slide by dropping the head and snapping the row back to x 0; the guard covers a queue
    /// already emptied by DisplayResultsScreen.
    /// </summary>
    public void OnMatchMadeTransitionComplete()
    {
        // get rid of front swatch
        if ( m_Swatches.Count == 0 )
            return;

        MatchingSwatch swatch = m_Swatches.Dequeue();
        if ( swatch != null )
            RemoveSwatch( swatch.gameObject );
        
        // reset swatch anchor
        SetSwatchRootX( 0f );
    }

    // *
    // * updates

    void Update()
    {
        // Input and the clock stop once the round is finished, but the bar and slide animations
        // and the end check keep running every frame.
        if ( !m_IsFinished )
        {
            UpdateGame();
            UpdateTimeText();
        }
        UpdateScoreDisplay();
        UpdateTransition();

        CheckCondition();
    }

    /// <summary>
    /// Victory is tested first, so reaching the goal on the same frame as the timeout still wins;
    /// the cast truncates, so the loss fires as soon as less than one second remains, when the text
    /// first reads 0:00.
    /// </summary>
    void CheckCondition()
    {
        // check end conditon
        // spools fullfilled
        if ( Score == m_ScoreNeeded )
        {
            m_IsFinished = true;
            m_IsVictory = true;
            DisplayResultsScreen();
        }
        // timer out
        else if ( (int) GameDuration == 0 )
        {
            m_IsFinished = true;
            m_IsVictory = false;
            DisplayResultsScreen();
        }
    }

    void UpdateTransition()
    {
        // An exact zero test is enough because the timer is clamped to 0.
        if ( m_SwatchMoveTimer == 0f )
            return;

        m_SwatchMoveTimer = Mathf.Clamp( m_SwatchMoveTimer - Time.deltaTime, 0f, SwatchMoveDuration );

        // rate of the [prev, next] x lerp
        float count = Mathf.Lerp( m_SwatchMovePrevX, m_SwatchMoveNextX, 1f - m_SwatchMoveTimer / SwatchMoveDuration );
        // The fraction is elapsed time over duration, e.g. with 0.5 s duration, 0.2 s left and x
        // going 0 to -232, x = 0.6 × -232 = -139.2.
        SetSwatchRootX( count );
        
        // Completion fires only on the frame the clamp reaches 0; the early return stops it
        // repeating.
        if ( m_SwatchMoveTimer == 0f )
            OnMatchMadeTransitionComplete();
    }

    /// <summary>
    /// Only the first touch is read, and a held spool survives only while at least one touch is
    /// active.
    /// </summary>
    void UpdateGame()
    {
        // -- picking -- //

        bool usingInput = false;
        Vector2 inputPos = Vector2.zero;

        usingInput = Input.touchCount > 0;

        if ( usingInput ) inputPos = Input.GetTouch( 0 ).position;

        // -- illustration -- //
        if ( !usingInput && m_SpoolSelected )
        {
            // The finger lifted while holding a spool: the selection is cancelled and the line
            // hidden.
            m_CurrentSpool = null;
            m_SpoolSelected = false;
            LineRenderer.gameObject.SetActive( false );
        }
        else if ( m_SpoolSelected )
        {
            Vector2 spoolPos = m_CurrentSpool.transform.position;
            Color spoolColor = m_CurrentSpool.GetComponent< Image >().color;
            LineRenderer.gameObject.SetActive( true );
            DrawLine( spoolPos, inputPos, spoolColor );
            // The clock starts on the first drag and keeps running until Setup resets this flag.
            m_Countdown = true;
        }
        else if ( m_CurrentSpool != null )
        {
            // Runs on the frame after a swatch tap cleared m_SpoolSelected while a finger may
            // still be down: the line is drawn once more, then the spool is forgotten.
            Vector2 spoolPos = m_CurrentSpool.transform.position;
            Color spoolColor = m_CurrentSpool.GetComponent< Image >().color;
            LineRenderer.gameObject.SetActive( true );
            DrawLine( spoolPos, inputPos, spoolColor );
            m_CurrentSpool = null;
        }
        else
        {
            LineRenderer.gameObject.SetActive( false );   
        }
    }

    void UpdateTimeText()
    {
        // Clamped to 0..30.9, so the time never goes negative.
        if ( m_Countdown )
            GameDuration = Mathf.Clamp( GameDuration - Time.deltaTime, 0f, 30.9f );

        int time = (int)GameDuration;
        // Formats as 0:SS with zero padding, e.g. 7.4 s shows 0:07; the clamp keeps it under a
        // minute.
        TimeLeftText.text = "0:" + ( time < 10 ? "0" + time : time.ToString() );
    }

    void UpdateScoreDisplay()
    {
        const int min = 0;
        // Bar height in pixels, from 0 at no score to 768 at the goal.
        const int max = 768;

        // The rise timer counts down from ScoreRiseDuration, so the lerp fraction below goes from
        // 0 to 1.
        m_ScoreRiseTimer = Mathf.Clamp( m_ScoreRiseTimer - Time.deltaTime, 0f, ScoreRiseDuration );

        // progress to goal ratio
        float progressRatio = (float) m_ScoreCurrent / (float) m_ScoreNeeded;

        // lerp(prev-score-float, curr-score-float, progress-time-ratio(timer/duration))
        m_CurrScoreRise = Mathf.Lerp( m_PrevScoreRise, progressRatio, 1f - m_ScoreRiseTimer / ScoreRiseDuration );

        // actual score bar visual.height
        int score = (int) Mathf.Lerp( min, max, m_CurrScoreRise );
        // Example: goal 15 and score 3 give a target of 0.2; once the rise finishes the bar is
        // (int)(0.2 × 768) = 153 pixels tall, and its width is left unchanged.
        ScoreBar.sizeDelta = new Vector2( ScoreBar.rect.width, score );
    }

    // -
    // - drawing methods

    void DrawLine( Vector3 _startPos, Vector3 _endPos, Color _color )
    {
        // SpriteLine.Draw takes Vector2, so the z components are dropped here.
        LineRenderer.Draw( _startPos, _endPos, _color );
    }
}
