using System;
using System.Collections.Generic;

/// <summary>
/// A conversation offered by a character, with the conditions ("Location", "Quest ID") under which
/// it is offered.
/// </summary>
public class DialogTree
{
    public string conversationID;
    public bool autoFire;
    public bool enabled;

    private Dictionary<string, string> m_requirements = new Dictionary<string, string>();

    public void SetRequirement(string key, string value)
    {
        m_requirements[key] = value;
    }

    /// <summary>
    /// How many requirements the parameters meet, or -1 if one is not met.
    /// </summary>
    public int Match(Dictionary<string, string> parameters)
    {
        foreach (KeyValuePair<string, string> requirement in m_requirements)
        {
            string value;
            if (!parameters.TryGetValue(requirement.Key, out value) || !string.Equals(value, requirement.Value, StringComparison.InvariantCultureIgnoreCase))
                return -1;
        }
        return m_requirements.Count;
    }
}
