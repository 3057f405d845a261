using System;
using UnityEngine;

/// <summary>
/// The bubble over a character that offers a conversation. It shows the child named after the
/// conversation's bubble type (the first child when none matches); a tap on it is an interaction.
/// </summary>
public class DialogBubble : MonoBehaviour
{
    public event Action onInteract;

    public CharacterBase characterOwner { get; set; }

    public void SetBubbleType(string bubbleType)
    {
        Transform shown = string.IsNullOrEmpty(bubbleType) ? null : transform.Find(bubbleType);
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            child.gameObject.SetActive(shown != null ? child == shown : i == 0);
        }
    }

    public void OnMouseUpAsButton()
    {
        if (onInteract != null)
            onInteract();
    }
}
