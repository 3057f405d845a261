using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A named message with named parameters, delivered to listeners through MessageCenter.
/// </summary>
public class Message
{
    public string name;
    public Dictionary<string, object> parameters = new Dictionary<string, object>();

    public Message() : this(string.Empty) { }

    public Message(string name)
    {
        this.name = name;
    }

    public Message(string name, Hashtable parameters) : this(name)
    {
        if (parameters != null)
        {
            foreach (DictionaryEntry entry in parameters)
                this.parameters[entry.Key.ToString()] = entry.Value;
        }
    }

    public void AddParameter(string key, object value)
    {
        parameters[key] = value;
    }

    /// <summary>
    /// A missing parameter gives default(T); a number stored as another numeric type is converted.
    /// </summary>
    public T GetParameter<T>(string key)
    {
        return parameters.Get<T>(key);
    }

    /// <summary>
    /// Sends this message to its listeners now.
    /// </summary>
    public void Fire()
    {
        MessageCenter.PushMessage(this);
    }

    public override string ToString()
    {
        return name;
    }
}
