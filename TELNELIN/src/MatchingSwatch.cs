/*
 * A swatch animates its own opacity: Fade picks a start and target alpha from its id relative to
 * the front id, and Update lerps between them over the fade duration each frame. Only the swatch
 * whose id equals the front id gets an outline, and OnSwatchUp forwards taps to the owning game.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchingSwatch : MonoBehaviour
{
  // vars

  public int SwatchIndex = 0;
  public Image ImageHandle;
  public Image OutlineHandle;
  public MatchingStiching GameRoot;

  // fade transition vars
  float m_PrevAlpha;
  float m_CurrAlpha;
  float m_FadeTimer = 1f;
  float m_FadeDuration = 1f;
  float m_NextAlpha = 1f;

  // functions

  // same as whole button for now
  public void OnSwatchUp()
  {
    if ( GameRoot != null )
      GameRoot.OnSwatchPressed( gameObject );
  }

  public void GiveOutline( bool _active = true )
  {
    OutlineHandle.gameObject.SetActive( _active );
  }

  // -
  // - fade

  // choose FIRST or NOT fading enqueued swatches

  public void Fade( float _duration, int _frontIndex )
  {
    m_FadeDuration = _duration;
    m_FadeTimer = _duration;

    GiveOutline( _frontIndex == SwatchIndex );

    m_PrevAlpha = DeterminePrevAlpha( _frontIndex );
    m_CurrAlpha = m_PrevAlpha;
    m_NextAlpha = DetermineAlpha( _frontIndex );
    SetAlpha( m_PrevAlpha );
  }

  /// <summary>
  /// Opacity by distance from the front: ids behind it get 0, the front 1, the next 0.7 and every
  /// later one 0.5.
  /// </summary>
  public float DetermineAlpha( int _frontIndex )
  {
    // queued base on idx gte front idx
    if ( SwatchIndex < _frontIndex )
        return 0f;

    if ( SwatchIndex == _frontIndex )
        return 1f;

    if ( SwatchIndex - 1 == _frontIndex )
        return 0.7f;

    return 0.5f;
  }

  float DeterminePrevAlpha( int _frontIndex )
  {
    // leaving state is not quite the same.
    if ( DetermineAlpha( _frontIndex ) <= 0.5f )
      return 0f;

    return ImageHandle.color.a;
  }

  public void SetAlpha( float _alpha )
  {
    Color imgColor = ImageHandle.color;
    imgColor.a = _alpha;
    ImageHandle.color = imgColor;
  }

  void Update()
  {
    // Once the timer reaches 0 the ratio stays 1 and the alpha holds at its target.
    m_FadeTimer = Mathf.Clamp( m_FadeTimer - Time.deltaTime, 0f, m_FadeDuration );

    float ratio = 1f - m_FadeTimer / m_FadeDuration;
    m_CurrAlpha = Mathf.Lerp( m_PrevAlpha, m_NextAlpha, ratio );

    SetAlpha( m_CurrAlpha );  
  }
}
