using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Queues tutorial arrows to show on the next "Room Enter"; Init must run before AddArrowName, and
/// again after each flush.
/// </summary>
public static class PreRoomLoadArrowMessenger
{
  static Hashtable m_TutorialArrowNames;

  public struct ArrowMessageData
  {
    private string m_ArrowName;
    private float m_DelayTime;

    /// <summary>
    /// A struct, so a copy read from the table must be stored back for a change to last.
    /// </summary>
    public ArrowMessageData(string name = "", float delayTime = 0.0f)
    {
      m_ArrowName = name;
      m_DelayTime = delayTime;
    }

    public string ArrowName
    {
      get { return m_ArrowName; }
    }
    
    public float DelayTime
    {
      get { return m_DelayTime; }
      set { m_DelayTime = value; }
    }
  }

  /// <summary>  
  /// Will eventually contain the ability to display multiple arrows in rooms.
  /// On the room load message it is expected that this should clean up and eliminate all existing arrows that
  /// may still be displaying from the last room.
  /// </summary>
  public static void Init()
  {
    // Calling Init twice adds a second listener, and each room enter would then flush twice.
    m_TutorialArrowNames = new Hashtable();
    MessageCenter.AddListener("Room Enter", OnRoomLoaded);
  }

  /// <summary>
  /// Stops all the arrows and removes them from the system
  /// </summary>
  public static void CleanUp()
  {
    MessageCenter.RemoveListener("Room Enter", OnRoomLoaded);

    //  for now lets just clear the dictionary
    m_TutorialArrowNames.Clear();
    m_TutorialArrowNames = null;
  }

  /// <summary>
  /// Add arrow name [UI only] in order to show the arrow during room load.
  /// </summary>
  public static void AddArrowName(string arrowName, float delayTime = 0.0f)
  {
    if (!m_TutorialArrowNames.Contains(arrowName))
    {
      m_TutorialArrowNames.Add(arrowName, new ArrowMessageData(arrowName, delayTime));
    }
    else
    {
      // If it has the arrow make sure it updates the delay time [Dailies]
      ArrowMessageData data = (ArrowMessageData) m_TutorialArrowNames[arrowName];
      // Removed and added again because the boxed copy changed above is not the stored value.
      m_TutorialArrowNames.Remove(arrowName);
      data.DelayTime = delayTime;  // Make a new data structure with the new delay
      m_TutorialArrowNames.Add(arrowName, data);
    }
  }

  /// <summary>
  /// Remove arrow name [UI only] in order to remove during next room load.
  /// </summary>
  public static void RemoveArrowName(string arrowName)
  {
    if (m_TutorialArrowNames.Contains(arrowName))
    {
      m_TutorialArrowNames.Remove(arrowName);
    }
    else
    {
      Debug.LogWarning("[PreRoomLoadArrowManager::RemoveArrowName] - Arrow doesn't exist: " + arrowName);
    }
  }

  /// <summary>
  /// On the room load event make sure that any arrows currently showing are cleaned up and removed.
  /// </summary>
  /// <param name="incomingMessage">Message is basically ignored (in this room load case).</param>
  public static void OnRoomLoaded(Message incomingMessage)
  {
    // With nothing queued the listener stays registered for later rooms.
    if (m_TutorialArrowNames.Count > 0)
    {
      foreach (string arrowName in m_TutorialArrowNames.Keys)
      {
        Message returnMessage = new Message("Show Arrow FTUE");
        ArrowMessageData data = (ArrowMessageData) m_TutorialArrowNames[arrowName];
        returnMessage.AddParameter("Arrow_Name", data.ArrowName);
        returnMessage.AddParameter("Delay_Time", data.DelayTime);
        MessageCenter.PushMessage(returnMessage);
      }
       
      // do one time always so clean up the pre room load arrow messenger!
      CleanUp();
    }
  }
}
