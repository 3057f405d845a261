/*
 * Assigns Camera.main as the world camera of the required Canvas on Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class ScreenSpaceCanvas : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main; 
    }
}
