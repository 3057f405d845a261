using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Newsfeed item that pertains to the action to be sent to the user.
/// </summary>
[Serializable]
public class Newsfeed : ISerializable
{
    public string m_ID = string.Empty;

    public int m_SpiritReward = 0;

    public bool m_HasFired = false;

    public DateTime m_ReadyTime;

	public bool IsReady
	{
		// m_ReadyTime is held in server time and converted to local time before comparing with the
		// device clock.
		get { return DateTime.Now >= TimeManager.GetLocalTime(m_ReadyTime); }
	}

    /// <summary>
    /// Determines whether this instance has seen.
    /// </summary>
    /// <value><c>true</c> if this instance has seen; otherwise, <c>false</c>.</value>
    public bool IsNew
    {
        get { return !m_HasFired; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Newsfeed"/> class.
    /// </summary>
    public Newsfeed() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="Newsfeed"/> class.
    /// </summary>
    public Newsfeed(SerializationInfo info, StreamingContext context)
    {
        m_HasFired = false;

        // Fields are matched by name, so unknown names are ignored and missing ones keep their
        // defaults, letting older saves load.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while(enumerator.MoveNext()) 
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "ID":
                    m_ID = (string)entry.Value;
                    break;
                case "SpiritReward":
                    m_SpiritReward = (int)entry.Value;
                    break;
                case "ReadyTime":
                    m_ReadyTime = (DateTime)entry.Value;
                    break;
                case "HasFired":
                    m_HasFired = (bool)entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Newsfeed"/> class.
    /// </summary>
    public Newsfeed(NewsfeedData _data, int _spiritReward)
    {
        m_ID = _data.m_NewsfeedID;
        m_SpiritReward = _spiritReward;
        // Delay is in minutes; a delay of 5 makes the entry ready five minutes after creation,
        // stored as server time.
        m_ReadyTime = TimeManager.GetServerTime(DateTime.Now + new TimeSpan(0, _data.m_Delay, 0));
        m_HasFired = false;
    }

    /// <summary>
    /// Serialize the newsfeed.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // These key names must stay the same as the cases in the deserializing constructor.
        info.AddValue("ID", m_ID);
        info.AddValue("SpiritReward", m_SpiritReward);
        info.AddValue("ReadyTime", m_ReadyTime);
        info.AddValue("HasFired", m_HasFired);
    }
}
