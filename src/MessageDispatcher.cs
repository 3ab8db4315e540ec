/*
 * Defers SendMessage calls addressed by object name. MessageQueue stores them in send order under
 * a lock, and the dispatcher's Update delivers them from the main loop. A keyed message still
 * waiting is overwritten by a later send with the same key instead of being queued twice, so it
 * keeps its first place in line but carries the newest data.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageDispatcher : MonoBehaviour
{
    public MessageQueue queue = new MessageQueue();

    /// <summary>
    /// One frame at 60 per second, about 16.7 ms. Update keeps dispatching until the queue is empty
    /// or this much real time has passed, and the do-while delivers at least one message whenever
    /// any is waiting.
    /// </summary>
    private const double maxLatency = 0.016666666666666666;

	void Start ()
	{
		
	}

    void Update()
    {
        float time = Time.realtimeSinceStartup;
        do
        {
            if (!queue.dispatch())
                return;
        }
        while (Time.realtimeSinceStartup - time < maxLatency);
    }

    public void Send(string go, string method, object key, object data)
    {
        queue.send(go, method, key, data);
    }
}

public class MessageQueue
{
    object lockThis = new object();
    private Queue<Message> messages = new Queue<Message>();
    private Dictionary<object, Message> indexedMessages = new Dictionary<object, Message>();

    public void send(string go, string method, object key, object data)
    {
        lock (lockThis)
        {

            Message m = null;
            // Null keys are never merged; each such send queues its own message.
            if (key != null)
            {
                indexedMessages.TryGetValue(key, out m);
            }

            if (m == null)
            {
                m = new Message
                {
                    gameObject = go,
                    method = method,
                    key = key,
                    data = data,
                };

                messages.Enqueue(m);

                if (key != null)
                {
                    indexedMessages.Add(key, m);
                }
            }
            else
            {
                m.gameObject = go;
                m.method = method;
                m.key = key;
                m.data = data;
            }
        }
    }

    public bool dispatch()
    {
        Message m = null;

        lock (lockThis)
        {


            if (messages.Count == 0)
            {
                return false;
            }

            m = messages.Dequeue();
            // Removing the key on dequeue lets the next send with this key queue a fresh message.
            if (m.key != null)
            {
                indexedMessages.Remove(m.key);
            }
        }

        // Lookup and delivery run outside the lock so a receiver can send again without
        // deadlocking; a message for a missing or destroyed object is dropped.
        GameObject go = GameObject.Find(m.gameObject);
        if (go != null)
        {
            go.SendMessage(m.method, m.data);
        }

        return true;
    }

    class Message
    {
        public string gameObject;
        public string method;
        public object key;
        public object data;
    }
}
