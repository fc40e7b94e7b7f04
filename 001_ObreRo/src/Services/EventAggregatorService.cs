/*
 * A single shared instance, created the first time Instance is read, keeps a list of handler
 * delegates and passes each message to every registered Action<T> whose T equals the type chosen
 * at the send call. SendMessage drops null messages. When a SynchronizationContext was captured at
 * construction, delivery goes through its Send, which runs the handlers synchronously on that
 * context. Otherwise the handlers run directly on the caller's thread. Handlers are added and
 * removed by delegate equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObreRo.Interfaces;
using ObreRo.Models;

namespace ObreRo.Services
{
    public class EventAggregatorService : IEventAggregatorService
    {
        static EventAggregatorService _instance;
        public static EventAggregatorService Instance
        {
            get
            {
                return _instance ?? (_instance = new EventAggregatorService());
            }
        }

        readonly List<Delegate> _handlers = new List<Delegate>();
        /// <summary>
        /// Captured once at construction, so the thread that first reads Instance decides which
        /// context every later message is sent through.
        /// </summary>
        private readonly System.Threading.SynchronizationContext _synchronizationContext = System.Threading.SynchronizationContext.Current;

        public void SendMessage<T>(T message)
        {
            if (message == null)
            {
                return;
            }

            if (_synchronizationContext != null)
            {
                _synchronizationContext.Send(m => Dispatch((T)m), message);
                return;
            }

            Dispatch(message);
        }

        public Action<T> RegisterHandler<T>(Action<T> eventHandler)
        {
            if (eventHandler == null)
            {
                throw new ArgumentNullException("eventHandler");
            }

            // Duplicates are allowed, and each copy is invoked once per message.
            _handlers.Add(eventHandler);

            return eventHandler;
        }

        public void UnregisterHandler<T>(Action<T> eventHandler)
        {
            if (eventHandler == null)
            {
                throw new ArgumentNullException("eventHandler");
            }

            // Remove drops only the first equal delegate, so a handler registered twice needs two
            // calls to stop receiving messages.
            _handlers.Remove(eventHandler);
        }

        void Dispatch<T>(T message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // Matching uses the T of the send call, so a message sent as a base type does not
            // reach an Action<Derived>. ToList copies the matches first, so a handler that
            // registers or unregisters during dispatch does not change the sequence being
            // iterated.
            var matches = _handlers.OfType<Action<T>>().ToList();
            foreach (var handler in matches)
            {
                handler(message);
            }
        }

        public void SendBannedAccountMessage()
        {
            // Sent through the shared Instance rather than this object, so the toast reaches the
            // singleton's handlers whichever instance this is called on.
            Instance.SendMessage(new ToastEventModel
            {
                Title = "You are not allowed to post content",
                Description = "Your profile has been banned from posting content due to the violation of our Community Guidelines. If you think your account was banned by mistake, contact us and we'll take a look at your case.",
                Icon = "times.png",
                Type = Enums.ToastType.Error
            });
        }
    }
}
