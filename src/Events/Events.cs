/*
 * Provides a string-keyed publish and subscribe system. Each event carries a Type string,
 * listeners register per type, and dispatching an event calls the listeners registered under that
 * event's type. EventDispatcher holds the listener lists, and EventDispatcherMonoBehaviour and the
 * static GameEvents each wrap one instance of it, the latter shared across the game. The event
 * subclasses only add a static TYPE name, and their constructors still take a type string, so
 * routing follows the string passed in, not the class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Events
{
    public class DettachPlayerEvent : Event
    {
        public static string TYPE = "DettachPlayerEvent";

        public DettachPlayerEvent(string type) : base(type)
        {
        }
    }

    /// <summary>
    /// The Type set at construction is the only key dispatch uses; subclasses can change it through
    /// the protected setter.
    /// </summary>
    public class Event
    {
        public Event(string type)
        {
            this.Type = type;
        }

        public string Type { get; protected set; }
    }

    /// <summary>
    /// 事件分发器。
    /// 相当于MVC模式里的M层的代理加上C层的控制器。
    /// M层发送数据后，通过本类分发通知C层处理。
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        #region Fields
        /// <summary>
        /// Maps each event type to its listeners in subscription order. A type's list is created on
        /// first use by any public method and is never removed, even once it is empty.
        /// </summary>
        private readonly Dictionary<string, List<Action<Event>>> _typeToListeners = new Dictionary<string, List<Action<Event>>>();
        #endregion Fields

        #region Methods
        /// <summary>
        /// 添加监听器。
        /// </summary>
        /// <param name="type">事件类型。</param>
        /// <param name="listener">监听器对象。</param>
        public void AddListener(string type, Action<Event> listener)
        {
            // Adding the same delegate twice makes it run twice per dispatch.
            GetListeners(type).Add(listener);
        }

        /// <summary>
        /// 删除监听器。
        /// </summary>
        /// <param name="type">事件类型。</param>
        /// <param name="listener">监听器对象。</param>
        public void RemoveListener(string type, Action<Event> listener)
        {
            // List.Remove drops only the first matching delegate. Removing one that was never
            // added changes nothing, but it still creates an empty list for the type.
            GetListeners(type).Remove(listener);
        }

        /// <summary>
        /// 分发事件。
        /// </summary>
        /// <param name="e">事件对象。</param>
        public void DispatchEvent(Event e)
        {
            // Iterates a copy, so a listener can add or remove listeners during dispatch without
            // breaking the loop; those changes apply from the next dispatch. An exception thrown
            // by a listener propagates and skips the remaining listeners. A type with no listeners
            // does nothing.
            var listeners = new List<Action<Event>>(GetListeners(e.Type));
            foreach (var l in listeners)
            {
                l(e);
            }
        }
        #endregion Methods

        #region Utility Methods
        /// <summary>
        /// Returns the stored list itself, so AddListener and RemoveListener change dispatcher
        /// state directly. A null type throws from the dictionary.
        /// </summary>
        private List<Action<Event>> GetListeners(string type)
        {
            if (_typeToListeners.ContainsKey(type))
            {
                return _typeToListeners[type];
            }
            var l = new List<Action<Event>>();
            _typeToListeners.Add(type, l);
            return l;
        }
        #endregion Utility Methods
    }

    /// <summary>
    /// Each component owns a private dispatcher, so listeners added here only hear events
    /// dispatched through the same component, never those sent through GameEvents.
    /// </summary>
    public class EventDispatcherMonoBehaviour : MonoBehaviour, IEventDispatcher
    {
        /// <summary>
        /// 调度类。
        /// </summary>
        private readonly EventDispatcher _dispatcher = new EventDispatcher();

        /// <summary>
        /// 添加监听器。
        /// </summary>
        /// <param name="type">事件类型。</param>
        /// <param name="listener">监听器对象。</param>
        public void AddListener(string type, Action<Event> listener)
        {
            _dispatcher.AddListener(type, listener);
        }

        /// <summary>
        /// 移除监听器。
        /// </summary>
        /// <param name="type">事件类型。</param>
        /// <param name="listener">监听器对象。</param>
        public void RemoveListener(string type, Action<Event> listener)
        {
            _dispatcher.RemoveListener(type, listener);
        }

        /// <summary>
        /// 分发事件。
        /// </summary>
        /// <param name="e">事件对象。</param>
        public virtual void DispatchEvent(Event e)
        {
            // This method is virtual, so an override that does not call through to the inner
            // dispatcher stops delivery.
            _dispatcher.DispatchEvent(e);
        }
    }

    /// <summary>
    /// 全局事件。
    /// 模块之间通过全局事件来交换信息。
    /// </summary>
    public static class GameEvents
    {
        #region Fields
        /// <summary>
        /// 事件调度器。
        /// </summary>
        private static readonly EventDispatcher Dispatcher = new EventDispatcher();
        #endregion Fields

        #region Methods
        /// <summary>
        /// 添加事件监听器。
        /// </summary>
        /// <param name="type">事件类型。</param>
        /// <param name="listener">事件监听器。</param>
        public static void AddListener(string type, Action<Event> listener)
        {
            // The static dispatcher lives as long as the app, so listeners belonging to destroyed
            // objects stay registered until they are removed, as Boat does in OnDestroy.
            Dispatcher.AddListener(type, listener);
        }

        /// <summary>
        /// 删除事件监听器。
        /// </summary>
        /// <param name="type">事件类型。</param>
        /// <param name="listener">事件监听器。</param>
        public static void RemoveListener(string type, Action<Event> listener)
        {
            Dispatcher.RemoveListener(type, listener);
        }

        /// <summary>
        /// 分发事件。
        /// </summary>
        /// <param name="e">事件对象。</param>
        public static void DispatchEvent(Event e)
        {
            Dispatcher.DispatchEvent(e);
        }
        #endregion Methods
    }

    public class ReleaseNetCompletEvent : Event
    {
        public static string TYPE = "ReleaseNetCompletEvent";

        public ReleaseNetCompletEvent(string type) : base(type)
        {
        }
    }

    public class StartFishingEvent : Event
    {
        public static string TYPE = "StartFishingEvent";
        public StartFishingEvent(string type) : base(type) { }
    }

    public class DaylightEvent : Event
    {
        public static string TYPE = "DaylightEvent";
        public DaylightEvent(string type) : base(type) { }
    }

    public class NightEvent : Event
    {
        public static string TYPE = "NightEvent";
        public NightEvent(string type) : base(type) { }
    }

    public class SailorReleaseHandContractionEvent : Event
    {
        public static string TYPE = "SailorReleaseHandContractionEvent";
        public SailorReleaseHandContractionEvent(string type) : base(type) { }
    }

    public class DiveEvent : Event
    {
        public static string TYPE = "DiveEvent";
        public DiveEvent(string type) : base(type) { }
    }

    public class ThrowFishesEvent : Event
    {
        public static string TYPE = "ThrowFishesEvent";
        public ThrowFishesEvent(string type) : base(type) { }
    }

    public class DrawInNetCompleteEvent : Event
    {
        public static string TYPE = "DrawInNetCompleteEvent";
        public DrawInNetCompleteEvent(string type) : base(type) { }
    }

    public interface IEventDispatcher
    {
        void AddListener(string type, Action<Event> listener);
        void RemoveListener(string type, Action<Event> listener);
        void DispatchEvent(Event e);
    }
}
