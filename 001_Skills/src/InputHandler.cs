/*
 * Routes key events to callbacks registered for a pair of event and key code, with a one-shot
 * any-key callback that takes the next key press ahead of them. The static side wraps the input
 * provider that maps Keys names to key codes, and it must be given a provider before GetKey or
 * TryGetKey is used; the handler tables belong to each instance.
 */
using System;
using System.Collections.Generic;
using MidBossClassic.Cfg;

namespace MidBossClassic
{
    public enum KeyEvent
    {
        Down,
        Up
    }

    /// <summary>
    /// Sends key events to the handlers bound to them.
    /// </summary>
    public class InputHandler
    {
        private static IInputProvider provider;

        public static void InitProvider(IInputProvider provider)
        {
            InputHandler.provider = provider;
        }

        private class Handler
        {
            public Action<KeyEvent, int, object> Func;
            public object Info;
        }

        /// <summary>
        /// Tuple keys compare by value, so the same event and code always reach the same list; one
        /// key can hold several handlers, run in the order they were attached.
        /// </summary>
        private Dictionary<Tuple<KeyEvent, int>, List<Handler>> handlers = new Dictionary<Tuple<KeyEvent, int>, List<Handler>>();
        private Action<int> anyKey;

        /// <summary>
        /// The next key pressed goes to func alone.
        /// </summary>
        public void PressAnyKey(Action<int> func)
        {
            anyKey = func;
        }

        /// <summary>
        /// Call func(event, key, info) when key has the event.
        /// </summary>
        public void AttachHandler(KeyEvent _event, int key, Action<KeyEvent, int, object> func, object info)
        {
            var id = Tuple.Create(_event, key);
            if (!handlers.ContainsKey(id))
                handlers[id] = new List<Handler>();
            handlers[id].Add(new Handler { Func = func, Info = info });
        }

        public void ClearHandlers()
        {
            handlers.Clear();
        }

        public bool TryHandle(KeyEvent _event, int key)
        {
            if (_event == KeyEvent.Down && anyKey != null)
            {
                // The callback is cleared before it runs, so it can set a new one; key up events
                // never consume it.
                var func = anyKey;
                anyKey = null;
                func(key);
                return true;
            }
            List<Handler> list;
            if (!handlers.TryGetValue(Tuple.Create(_event, key), out list))
                return false;
            // Iterating over a copy lets a handler attach or clear handlers while the event is
            // being dispatched.
            foreach (var handler in list.ToArray())
                handler.Func(_event, key, handler.Info);
            return true;
        }

        public static int GetKey(Keys key)
        {
            if (provider == null)
                throw new InvalidOperationException("Before reading keys, pass an input provider to InputHandler.InitProvider");
            return provider.GetKey(key);
        }

        public static bool TryGetKey(int code, out Keys key)
        {
            // A linear scan asks the provider for each Keys value in turn, so the first name in
            // enum order with that code wins.
            foreach (Keys k in Enum.GetValues(typeof(Keys)))
            {
                if (GetKey(k) == code)
                {
                    key = k;
                    return true;
                }
            }
            key = default(Keys);
            return false;
        }

        public static string GetKeyName(object key)
        {
            Keys k;
            if (key is int && TryGetKey((int)key, out k))
                return k.ToString();
            return key.ToStringInvariant();
        }
    }
}
