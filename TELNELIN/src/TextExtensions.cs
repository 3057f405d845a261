using UnityEngine;
using UnityEngine.UI;

public static class TextExtensions
{
    //have to manually set all dirty afterwards
    public static void SetTextAndMakeDirty(this Text text, string newText)
    {
        
        // A null target is ignored so callers can pass an unassigned field without checking.
        if (text == null)
        {            
            return;
        }

        text.text = newText;
        // Forces layout, vertices and material to rebuild straight away after the text change.
        text.SetAllDirty();
    }
}
