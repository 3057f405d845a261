using UnityEngine;

/// <summary>
/// Clear data button.  Used to clear any save data.  Helpful to enable if loading the same file many times.  
/// </summary>
public class ClearDataButton : MonoBehaviour {

    /// <summary>
    /// Draws an immediate-mode button taking a fifth of the screen in each dimension.
    /// </summary>
    void OnGUI()
    {
        if(GUILayout.Button("Clear Save", GUILayout.Width(Screen.width * 0.2f), GUILayout.Height(Screen.height * 0.2f)))
        {
            // Clears the whole "savefile" store for every character.
            SaveManager.Clear("savefile");
        }
    }
}
