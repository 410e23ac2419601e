// Replacement for UniRx: subjects and reactive properties with Subscribe(Action<T>). OnNext reaches
// subscribers in subscription order; a property delivers its value at once, then each change.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class Subject<T>
    {
        private readonly List<Action<T>> _observers = new List<Action<T>>();

        public void Subscribe(Action<T> onNext) => _observers.Add(onNext);

        public void OnNext(T value)
        {
            foreach (var observer in _observers.ToArray())
                observer(value);
        }
    }

    public class ReactiveProperty<T>
    {
        private readonly Subject<T> _changes = new Subject<T>();
        private T _value;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                _changes.OnNext(value);
            }
        }

        public void Subscribe(Action<T> onNext)
        {
            _changes.Subscribe(onNext);
            onNext(_value);
        }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool> { }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float> { }
}
