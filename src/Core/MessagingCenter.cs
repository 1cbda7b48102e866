using System;
using System.Collections.Generic;
using System.Linq;

namespace cyriLia.Certificati.Core
{
    /// <summary>
    /// Messaggi tra le parti dell'app: un messaggio raggiunge chi si è iscritto con la stessa chiave
    /// e gli stessi tipi di mittente e argomento.
    /// </summary>
    public static class MessagingCenter
    {
        static readonly List<Tuple<string, Type, Type, Action<object, object>>> _subscriptions = new List<Tuple<string, Type, Type, Action<object, object>>>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback)
        {
            Add(message, typeof(TSender), null, (s, a) => callback((TSender)s));
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback)
        {
            Add(message, typeof(TSender), typeof(TArgs), (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Send<TSender>(TSender sender, string message)
        {
            Deliver(message, typeof(TSender), null, sender, null);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args)
        {
            Deliver(message, typeof(TSender), typeof(TArgs), sender, args);
        }

        static void Add(string message, Type sender, Type args, Action<object, object> callback)
        {
            lock (_subscriptions)
                _subscriptions.Add(Tuple.Create(message, sender, args, callback));
        }

        static void Deliver(string message, Type sender, Type args, object source, object argument)
        {
            List<Action<object, object>> callbacks;
            lock (_subscriptions)
                callbacks = _subscriptions.Where(s => s.Item1 == message && s.Item2 == sender && s.Item3 == args).Select(s => s.Item4).ToList();
            foreach (var callback in callbacks)
                callback(source, argument);
        }
    }
}
