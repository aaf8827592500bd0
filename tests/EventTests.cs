/*
 * Runs one check on three dispatchers, a plain EventDispatcher, an EventDispatcherMonoBehaviour on
 * a new object and the static GameEvents behind Dispatcher, for adding, removing and calling
 * listeners by event type.
 */
using System.Collections.Generic;
using Events;
using UnityEngine;
using Xunit;

public class EventTests
{
    class Dispatcher : IEventDispatcher
    {
        public void AddListener(string type, System.Action<Event> listener) => GameEvents.AddListener(type, listener);
        public void RemoveListener(string type, System.Action<Event> listener) => GameEvents.RemoveListener(type, listener);
        public void DispatchEvent(Event e) => GameEvents.DispatchEvent(e);
    }

    public static IEnumerable<object[]> Dispatchers()
    {
        yield return new object[] { "plain" };
        yield return new object[] { "behaviour" };
        yield return new object[] { "global" };
    }

    static IEventDispatcher Make(string kind) => kind == "plain" ? new EventDispatcher()
        : kind == "behaviour" ? new GameObject("events").AddComponent<EventDispatcherMonoBehaviour>() : new Dispatcher();

    [Theory, MemberData(nameof(Dispatchers))]
    public void ListenersAreAddedRemovedAndCalledByType(string kind)
    {
        IEventDispatcher dispatcher = Make(kind);
        var calls = new List<string>();
        System.Action<Event> first = e => calls.Add("first " + e.Type);
        System.Action<Event> second = null;
        // The second listener removes itself while being called, and the third must still run in
        // that same dispatch.
        second = e => { calls.Add("second"); dispatcher.RemoveListener(DiveEvent.TYPE, second); };
        System.Action<Event> third = e => calls.Add("third");
        dispatcher.AddListener(DiveEvent.TYPE, first);
        dispatcher.AddListener(DiveEvent.TYPE, second);
        dispatcher.AddListener(DiveEvent.TYPE, third);
        dispatcher.AddListener(NightEvent.TYPE, third);

        dispatcher.DispatchEvent(new DiveEvent(DiveEvent.TYPE));
        Assert.Equal(new[] { "first DiveEvent", "second", "third" }, calls);

        calls.Clear();
        dispatcher.RemoveListener(DiveEvent.TYPE, first);
        // Removing a listener that is already gone must be harmless.
        dispatcher.RemoveListener(DiveEvent.TYPE, first);
        dispatcher.DispatchEvent(new DiveEvent(DiveEvent.TYPE));
        // No listener is added for DaylightEvent, so this dispatch must add nothing to the calls.
        dispatcher.DispatchEvent(new DaylightEvent(DaylightEvent.TYPE));
        Assert.Equal(new[] { "third" }, calls);
        // GameEvents is static, so its listeners are removed here to keep them out of later runs.
        dispatcher.RemoveListener(DiveEvent.TYPE, third);
        dispatcher.RemoveListener(NightEvent.TYPE, third);
    }
}
