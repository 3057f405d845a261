using System;
using System.Linq.Expressions;
using UnityEngine;

/// <summary>
/// Comprised of data required to appropriately display the newsfeed.
/// </summary>
[Serializable]
public class NewsfeedData
{
    /// <summary>
    /// Determines the type of newfeed that will be sent.
    /// </summary>
    [SerializeField]
    public Type m_Type;

    [SerializeField]
    public string m_NewsfeedID;

    [SerializeField]
    public string m_SourceID;

    [SerializeField]
    public int m_Delay;

    [SerializeField]
    public string[ ] m_ExtraData;

    /// <summary>
    /// Initializes a new instance of the <see cref="NewsfeedData"/> class.
    /// </summary>
    /// <param name="_id">_id.</param>
    /// <param name="_source">_source.</param>
    /// <param name="_delay">_delay.</param>
    /// <param name="_type">_type.</param>
    public NewsfeedData(string _id, string _source, int _delay, Type _type, int _spiritReward, string[] _extraData = null)
    {
        m_NewsfeedID = _id;
        m_SourceID = _source;
        m_Delay = _delay;
        m_Type = _type;
        m_ExtraData = _extraData;
    }

    /// <summary>
    /// The numbers are set explicitly so serialized values stay stable if entries are reordered.
    /// </summary>
    public enum Type : int
    {
        Quest = 0,
        ClothesPurchase = 1,
        ClothesChange = 2,
        MissionNag = 3,
        LegendUp = 4,
        Announcements = 5,
        Story = 6,
    }
}
