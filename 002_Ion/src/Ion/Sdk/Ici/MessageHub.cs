/*
 * Routes payloads to subscribers by the payload's compile-time type, keeping one Subject per type
 * in a concurrent dictionary.
 */
namespace Ion.Sdk.Ici
{
    using System;
    using System.Collections.Concurrent;
    using System.Reactive.Subjects;
    using System.Reactive.Linq;

    public sealed class MessageHub
    {
        private readonly ConcurrentDictionary<Type, object> _value = new ConcurrentDictionary<Type, object>();

        public void Publish<TPayload>(TPayload payload)
        {
            // A payload published before any Get call for its type is dropped, because no subject
            // exists yet.
            if (_value.TryGetValue(typeof(TPayload), out var subject))
                ((ISubject<TPayload>)subject).OnNext(payload);
        }

        public IObservable<TPayload> Get<TPayload>()
        {
            var subject = (ISubject<TPayload>)_value.GetOrAdd(typeof(TPayload), _ => new Subject<TPayload>());
            // AsObservable lets callers subscribe but not push values into the subject.
            return subject.AsObservable();
        }
    }
}
