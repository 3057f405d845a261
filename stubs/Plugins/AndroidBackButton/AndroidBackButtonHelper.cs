// Stand-in for the native bridge to the phone's back button: here the back button is the Escape key of the
// engine's input. A press eaten by one handler reads as up for the rest of that frame.
using UnityEngine;

public static class AndroidBackButtonHelper
{
    static int s_eatenFrame = -1;

    public static bool IsAndroidBackButtonDown(bool skipIfEaten)
    {
        return Input.GetKeyDown(KeyCode.Escape) && !(skipIfEaten && s_eatenFrame == Time.frameCount);
    }

    public static void EatBackButton()
    {
        s_eatenFrame = Time.frameCount;
    }
}
