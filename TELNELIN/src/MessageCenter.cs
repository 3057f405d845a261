using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// String-keyed message bus. PushMessage delivers to the listeners at once (from another thread it
/// is queued instead); QueueMessage may be called from any thread and is delivered on the main
/// thread in the next frame by the pump object that Initialize creates.
/// </summary>
public static class MessageCenter
{
    private static readonly Dictionary<string, List<Action<Message>>> m_listeners = new Dictionary<string, List<Action<Message>>>();
    private static readonly Queue<Message> m_queue = new Queue<Message>();
    private static MessagePump m_pump;

    private class MessagePump : MonoBehaviour
    {
        private void Update()
        {
            DeliverQueued();
        }
    }

    /// <summary>
    /// Creates the persistent pump that delivers queued messages each frame. Calling it again is harmless.
    /// </summary>
    public static void Initialize()
    {
        if (m_pump == null)
        {
            GameObject pump = new GameObject("MessageCenter");
            UnityEngine.Object.DontDestroyOnLoad(pump);
            m_pump = pump.AddComponent<MessagePump>();
        }
    }

    public static void AddListener(string messageName, Action<Message> listener)
    {
        Initialize();
        List<Action<Message>> list;
        if (!m_listeners.TryGetValue(messageName, out list))
        {
            list = new List<Action<Message>>();
            m_listeners.Add(messageName, list);
        }
        list.Add(listener);
    }

    public static void RemoveListener(string messageName, Action<Message> listener)
    {
        List<Action<Message>> list;
        if (m_listeners.TryGetValue(messageName, out list))
            list.Remove(listener);
    }

    public static void PushMessage(string messageName, Hashtable parameters = null)
    {
        PushMessage(new Message(messageName, parameters));
    }

    public static void PushMessage(Message message)
    {
        if (!DebugUtils.IsMainThread)
        {
            QueueMessage(message);
            return;
        }

        List<Action<Message>> list;
        if (!m_listeners.TryGetValue(message.name, out list))
            return;
        // A copy, so listeners may add or remove listeners while the message is delivered.
        foreach (Action<Message> listener in list.ToArray())
            listener(message);
    }

    /// <summary>
    /// Pushes a message built from name/value pairs, e.g. ("Player Level Changed", "Level", 3).
    /// </summary>
    public static void PushMessageParams(string messageName, params object[] keysAndValues)
    {
        Message message = new Message(messageName);
        for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            message.AddParameter((string)keysAndValues[i], keysAndValues[i + 1]);
        PushMessage(message);
    }

    public static void QueueMessage(Message message)
    {
        lock (m_queue)
            m_queue.Enqueue(message);
    }

    /// <summary>
    /// Delivers the messages queued so far; those queued while delivering wait for the next frame.
    /// </summary>
    private static void DeliverQueued()
    {
        Message[] pending;
        lock (m_queue)
        {
            pending = m_queue.ToArray();
            m_queue.Clear();
        }
        foreach (Message message in pending)
            PushMessage(message);
    }
}
