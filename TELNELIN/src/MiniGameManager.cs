/*
 * Holds scene references to three minigames and starts or stops them; the stitching game is
 * switched on and off in place, while the other two are instantiated as a new copy on each call.
 */
using UnityEngine;

public class MiniGameManager : MonoBehaviour
{
    // *
    // * variables

    // handles to all mini-game root objects
    public GameObject MatchingStichingGame;
    public GameObject BeastBlasterGame;
    public GameObject TourneyGoalieGame;

    // *
    // * functions

    public void Setup()
    {
        
    }

    public void Start()
    {
        
    }

    public void ActivateMatchingStiching()
    {
        if ( MatchingStichingGame != null )
        {
            // The global camera component stays disabled while the stitching game is shown and is
            // re-enabled on deactivation.
            GameCamera.instance.enabled = false;

            MatchingStiching game = MatchingStichingGame.GetComponent< MatchingStiching >();

            MatchingStichingGame.SetActive( true );

            // The object is activated before Setup runs, so Setup spawns its objects under an
            // active hierarchy.
            game.Setup();
        }
    }

    public void DeactivateMatchingStiching()
    {
        if ( MatchingStichingGame != null )
        {
            MatchingStiching game = MatchingStichingGame.GetComponent< MatchingStiching >();
            // Breakdown destroys the spawned spools and swatches before the root is hidden, so the
            // next Setup starts from empty roots.
            game.Breakdown();

            MatchingStichingGame.SetActive( false );

            GameCamera.instance.enabled = true;
        }
    }

    public void ActivateBeastBlaster()
    {
        if ( BeastBlasterGame != null )
        {
            Instantiate( BeastBlasterGame );
        }
    }

    public void ActivateTourneyGoalie()
    {
        if ( TourneyGoalieGame != null )
        {
            Instantiate( TourneyGoalieGame );
        }
    }
}
