/*
 * Draws a straight segment between two points by placing, stretching and rotating one Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteLine : MonoBehaviour
{
  public Image Line;

  public void Draw(Vector2 _startPos, Vector2 _endPos, Color _color)
  {
      float lineDistance = Mathf.Abs( Vector2.Distance( _startPos, _endPos ) );
      // 57.29578 converts radians to degrees; subtracting 90 turns the image's local up axis along
      // the segment, and its y scale becomes the length.
      float angle = Mathf.Atan2( _endPos.y - _startPos.y, _endPos.x - _startPos.x ) * 57.29578f;
      angle -= 90;

      Line.color = _color;
      Line.transform.position = _startPos;
      
      Line.transform.localScale = new Vector3( 16f, lineDistance * 1f, 16f );
      Line.transform.rotation = Quaternion.AngleAxis( angle, Vector3.forward );
  }
}
