using UnityEngine;

/// <summary>
/// An immediate-mode drop-down list for debug screens.
/// </summary>
public static class OnGUIPopup
{
    /// <summary>
    /// Draws the button (it opens and closes the list) and, while open, one button per entry below
    /// it. True when an entry was picked this call; the pick is then in selection.
    /// </summary>
    public static bool List(Rect position, ref bool expanded, ref int selection, GUIContent buttonContent, GUIContent[] entries, GUIStyle style)
    {
        if (GUI.Button(position, buttonContent, style))
            expanded = !expanded;
        if (!expanded)
            return false;

        for (int i = 0; i < entries.Length; ++i)
        {
            Rect entry = new Rect(position.x, position.y + position.height * (i + 1), position.width, position.height);
            if (GUI.Button(entry, entries[i], style))
            {
                selection = i;
                expanded = false;
                return true;
            }
        }
        return false;
    }
}
