using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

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
        object value;
        if (!parameters.TryGetValue(key, out value) || value == null)
            return default(T);
        if (value is T)
            return (T)value;
        if (typeof(T).IsEnum)
            return (T)Enum.ToObject(typeof(T), value);
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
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
