/*
 * Static, string-keyed event bus that calls handler methods by reflection. Handlers register
 * either as Action delegates or, through RegisterAll, as methods tagged with the Handler
 * attribute. Both paths store a target object and MethodInfo in a per-name GameEvent created on
 * first use. Invoke looks the name up and calls each live handler with the given arguments,
 * skipping handlers on inactive GameObjects unless they asked to run while disabled. Enum
 * overloads use the Events value's name as the key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Object = UnityEngine.Object;

public class Messenger
{
    public static bool debug;

    /// <summary>
    /// Static and not emptied here, so registrations outlive scenes until they are unregistered or
    /// their targets are destroyed.
    /// </summary>
    private static readonly Dictionary<string, GameEvent> eventsDictionary = new Dictionary<string, GameEvent>();
    /// <summary>
    /// Lets RegisterAll find private as well as public, and static as well as instance, handler
    /// methods.
    /// </summary>
    private static BindingFlags bingingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

    /// <summary>
    /// Holds one event's handlers in registration order, which is the order Invoke calls them.
    /// </summary>
    private class GameEvent
    {
        public string eventName;

        private readonly List<EventHandlerData> eventHandlers = new List<EventHandlerData>();

        public void Invoke(object[] args)
        {
            for (int i = 0; i < eventHandlers.Count; i++)
            {
                var eventHandlerData = eventHandlers[i];
                // Handler targets are cast to MonoBehaviour; a null or destroyed target falls to
                // the else branch and is removed from the list.
                var obj = (UnityEngine.MonoBehaviour) eventHandlerData.handle;

                if (obj != null && !obj.Equals(null))
                {
                    if (obj.gameObject.activeSelf || eventHandlerData.playThenDisabled)
                    {
                        MethodInfo methodInfo = eventHandlerData.method;
                        var paramsInfo = methodInfo.GetParameters();

                        // Only the argument count is compared. On a mismatch the error is logged
                        // and the loop stops, so later handlers get no call on this invoke.
                        if (args.Length != paramsInfo.Length)
                        {
                            UnityEngine.Debug.LogError("Type mismatch! Event: " + eventName + " Handler: " + eventHandlerData.handle + " GameObject Listener: " + obj.name);
                            break;
                        }

                        methodInfo.Invoke(eventHandlerData.handle, args);
                    }
                    continue;
                }
                else
                {
                    eventHandlers.Remove(eventHandlers[i]);
                    // Step back so the element shifted into slot i is not skipped; e.g. removing
                    // index 2 of 5 moves the old index 3 to 2, which the next pass reads.
                    i--;
                }
            }
        }

        /// <summary>
        /// A target and method pair already in the list is ignored, so registering twice yields one
        /// call and the first playThenDisabled flag is kept.
        /// </summary>
        public void RegisterHandler(object handler, MethodInfo method, bool playThenDisabled = false)
        {
            var skip = false;

            foreach (var eventHandlerData in eventHandlers)
            {
                if (eventHandlerData.handle == handler && eventHandlerData.method == method)
                {
                    skip = true;
                    break;
                }
            }

            if (!skip)
            {
                var eventHandlerData = new EventHandlerData
                {
                    handle = handler,
                    method = method,
                    playThenDisabled = playThenDisabled
                };

                eventHandlers.Add(eventHandlerData);
            }
        }

        /// <summary>
        /// Removes only the first match and returns at once, so the foreach never continues over a
        /// modified list.
        /// </summary>
        public void UnregiserHandler(object handler, MethodInfo method)
        {
            foreach (var eventHandlerData in eventHandlers)
            {
                if (eventHandlerData.handle == handler && eventHandlerData.method == method)
                {
                    eventHandlers.Remove(eventHandlerData);
                    return;
                }
            }
        }

        private class EventHandlerData
        {
            public bool playThenDisabled;
            public object handle;
            public MethodInfo method;
        }
    }

    public static void Register(string eventName, Action action, bool playThenDisabled = false)
    {
        if (!eventsDictionary.ContainsKey(eventName))
        {
            var gameEvent = new GameEvent {eventName = eventName};
            eventsDictionary.Add(eventName, gameEvent);
        }

        var events = eventsDictionary[eventName];
        // The delegate is stored as its Target and Method. Unregister matches on the same pair,
        // and Invoke needs Target to be a MonoBehaviour.
        events.RegisterHandler(action.Target, action.Method, playThenDisabled);
    }

    public static void Register(Events eventName, Action action, bool playThenDisabled = false)
    {
        Register(eventName.ToString(), action, playThenDisabled);
    }

    public static void Unregister(string eventName, Action action)
    {
        if (!eventsDictionary.ContainsKey(eventName))
        {
            return;
        }

        var events = eventsDictionary[eventName];
        events.UnregiserHandler(action.Target, action.Method);
    }

    public static void Unregister(Events eventName, Action action)
    {
        Unregister(eventName.ToString(), action);
    }

    public static void Invoke(string eventName, params object[] args)
    {
        // When debug is set, every invoke is logged, even for names nobody registered.
        if (debug)
        {
            UnityEngine.Debug.Log("Messenger: " + eventName);
        }

        if (!eventsDictionary.ContainsKey(eventName))
        {
            return;
        }

        var events = eventsDictionary[eventName];
        events.Invoke(args);
    }

    public static void Invoke(Events eventName, params object[] args)
    {
        Invoke(eventName.ToString(), args);
    }

    public static void RegisterAll(object handler)
    {
        MethodInfo[] methodInfoArray = handler.GetType().GetMethods(bingingFlags);
        for (int index = 0; index < methodInfoArray.Length; ++index)
        {
            MethodInfo methodInfo = methodInfoArray[index];
            // Inherited Handler attributes are included, and a method with several registers once
            // per named event.
            var handlerArray = (Handler[]) methodInfo.GetCustomAttributes(typeof(Handler), true);
            if (handlerArray.Length != 0)
            {
                for (var i = 0; i < handlerArray.Length; i++)
                {
                    var handler1 = handlerArray[i];
                    var eventName = handler1.EventName;
                    if (!eventsDictionary.ContainsKey(eventName))
                    {
                        var gameEvent = new GameEvent { eventName = eventName };
                        eventsDictionary.Add(eventName, gameEvent);
                    }

                    var events = eventsDictionary[eventName];
                    events.RegisterHandler(handler, methodInfo, handler1.PlayThenDisabled);
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class Handler : Attribute
    {
        /// <summary>
        /// playThenDisabled makes the handler run even when its GameObject is inactive.
        /// </summary>
        public Handler(string eventNameName, bool playThenDisabled = false)
        {
            EventName = eventNameName;
            PlayThenDisabled = playThenDisabled;
        }

        public Handler(Events eventNameName, bool playThenDisabled = false)
        {
            EventName = eventNameName.ToString();
            PlayThenDisabled = playThenDisabled;
        }

        public string EventName { get; set; }

        public bool PlayThenDisabled { get; set; }
    }
}
