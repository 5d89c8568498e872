/*
 * A scene-persisting event bus keyed by name. Each event name maps to one multicast delegate, and
 * DispatchEvent calls it with a single payload object. The static instance finds the EventManager
 * in the scene on first use and creates its dictionary. Awake destroys a copy when more than one
 * exists, and marks the remaining one to survive scene loads. Adding and removing are serialized
 * by a lock, while dispatch reads without it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Concurrent;

public class EventManager : MonoBehaviour
{

    private readonly object eventLock = new object();
    private ConcurrentDictionary<string, eventDelegate> eventDictionary;
    public delegate void eventDelegate(object e);

    static EventManager eventManager;

    public static EventManager instance
    {
        get
        {
            // Unity's object truth test is false for destroyed objects, so the search repeats if
            // the cached manager has been destroyed.
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

                if (!eventManager)
                {
                    // The getter then returns null, so the caller's next member access throws.
                    Debug.LogError("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    eventManager.Init();
                }
            }
            return eventManager;
        }
    }

    private void Awake()
    {
        // A copy arriving with a newly loaded scene also sees the persisted manager, counts two,
        // and removes itself.
        if (FindObjectsOfType<EventManager>().Length != 1)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new ConcurrentDictionary<string, eventDelegate>();
        }
    }

    public void AddEventListener(string eventName, eventDelegate listener)
    {
        lock (eventLock)
        {
            eventDelegate d = null;
            if (instance.eventDictionary.TryGetValue(eventName, out d))
            {
                // Delegates are immutable, so += builds a new delegate that has to be stored back
                // under the name.
                d += listener;
                instance.eventDictionary[eventName] = d;
            }
            else
            {
                d = listener;
                instance.eventDictionary.TryAdd(eventName, d);
            }
        }
    }

    public void RemoveEventListener(string eventName, eventDelegate listener)
    {
        // Returns before the instance getter can search the scene and log an error when no manager
        // has been found.
        if (eventManager == null)
        {
            return;
        }
        eventDelegate d;
        lock (eventLock)
        {
            if (instance.eventDictionary.TryGetValue(eventName, out d))
            {
                d -= listener;
                // The entry is removed once its last listener goes, so dispatching that name does
                // nothing.
                if (d == null)
                {
                    eventDelegate removeTemp;
                    instance.eventDictionary.TryRemove(eventName, out removeTemp);
                }
                else
                {
                    instance.eventDictionary[eventName] = d;
                }
            }
        }
    }

    public void DispatchEvent(string eventName, object data)
    {
        eventDelegate d = null;
        if (instance.eventDictionary.TryGetValue(eventName, out d))
        {
            // Listeners run synchronously in the order they were added, and one that throws stops
            // the rest.
            d(data);
        }        
    }
}
