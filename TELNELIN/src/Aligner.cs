/*
 * Component whose only method, Align, has an empty body.
 */
using UnityEngine;

public class Aligner : MonoBehaviour
{
    public void Align()
    {

    }
}
