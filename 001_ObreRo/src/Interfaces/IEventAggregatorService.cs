/*
 * Contract for typed publish and subscribe: handlers are registered and unregistered per message
 * type T, and messages are sent by T.
 */
using System;

namespace ObreRo.Interfaces
{
    /// <summary>
    ///     Better decoupling of communication
    /// </summary>
    public interface IEventAggregatorService
    {
        void SendMessage<T>(T message);
        Action<T> RegisterHandler<T>(Action<T> eventHandler);
        void UnregisterHandler<T>(Action<T> eventHandler);
    }
}
