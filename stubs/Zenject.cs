// Replacement for Zenject: [Inject] fields (with ids) and constructor parameters, singletons made
// on first need and cached before their fields are filled, interface bindings, installers,
// InstantiatePrefab and pooled factories, as this game's scripts call them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
        public object Id;
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface IMemoryPool
    {
        void Despawn(object item);
    }

    public interface IPoolable<TParam1>
    {
        void OnDespawned();
        void OnSpawned(TParam1 p1);
    }

    internal class Binding
    {
        public Type contract;
        public object id;
        public Func<object> provider;
    }

    public class DiContainer
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();

        public DiContainer()
        {
            BindInstance(this);
        }

        public ConcreteBinder BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));

        public ConcreteBinder BindInterfacesAndSelfTo(Type type) => _Bind(type, new[] { type }.Concat(type.GetInterfaces()));

        public ConcreteBinder BindInstance<T>(T instance) => _Bind(typeof(T), new[] { typeof(T) }).FromInstance(instance);

        public FactoryBinder<T, TFactory> BindFactory<T, TFactory>() where TFactory : PlaceholderFactory<T>, new() =>
            new FactoryBinder<T, TFactory>(this, _Bind(typeof(TFactory), new[] { typeof(TFactory) }));

        public T Resolve<T>() => (T)Resolve(typeof(T), null);

        public object Resolve(Type contract, object id)
        {
            var binding = _bindings.FirstOrDefault(b => b.contract == contract && Equals(b.id, id));
            // Throws InvalidOperationException, where Zenject throws ZenjectException. With
            // several matching bindings this takes the first, where Zenject reports the ambiguity.
            if (binding == null)
                throw new InvalidOperationException($"Unable to resolve {contract.Name}{(id == null ? "" : $" with id {id}")}");
            return binding.provider();
        }

        /// <summary>Every instance bound to the contract, in binding order, each once.</summary>
        public List<T> ResolveAll<T>() => _bindings.Where(b => b.contract == typeof(T)).Select(b => (T)b.provider()).Distinct().ToList();

        /// <summary>
        /// Fills only [Inject] fields. Zenject also injects [Inject] properties and methods, which
        /// this stub never sets or calls.
        /// </summary>
        public void Inject(object target)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var inject = field.GetCustomAttribute<InjectAttribute>();
                    if (inject != null)
                        field.SetValue(target, Resolve(field.FieldType, inject.Id));
                }
        }

        /// <summary>Clones the prefab, injects its components, then sends Awake and OnEnable.</summary>
        public GameObject InstantiatePrefab(GameObject prefab)
        {
            var clone = Engine.Clone(prefab);
            clone.GetComponentsInChildren<MonoBehaviour>().ForEach(Inject);
            Engine.Awaken(clone);
            return clone;
        }

        internal object Single(Type type)
        {
            if (_singles.TryGetValue(type, out var single))
                return single;
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            single = _singles[type] = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType, null)).ToArray());
            Inject(single);
            return single;
        }

        private ConcreteBinder _Bind(Type concrete, IEnumerable<Type> contracts)
        {
            var bindings = contracts.Select(c => new Binding { contract = c }).ToList();
            _bindings.AddRange(bindings);
            return new ConcreteBinder(this, concrete, bindings);
        }
    }

    public class ConcreteBinder
    {
        private readonly DiContainer _container;
        private readonly Type _concrete;
        private readonly List<Binding> _bindings;

        internal ConcreteBinder(DiContainer container, Type concrete, List<Binding> bindings)
        {
            _container = container;
            _concrete = concrete;
            _bindings = bindings;
        }

        public ConcreteBinder AsSingle() => _Provide(() => _container.Single(_concrete));

        public ConcreteBinder FromInstance(object instance) => _Provide(() => instance);

        public ConcreteBinder WithId(object id)
        {
            _bindings.ForEach(b => b.id = id);
            return this;
        }

        internal ConcreteBinder _Provide(Func<object> provider)
        {
            _bindings.ForEach(b => b.provider = provider);
            return this;
        }
    }

    public class FactoryBinder<T, TFactory> where TFactory : PlaceholderFactory<T>, new()
    {
        private readonly DiContainer _container;
        private readonly ConcreteBinder _binder;

        internal FactoryBinder(DiContainer container, ConcreteBinder binder)
        {
            _container = container;
            _binder = binder;
        }

        /// <summary>The pool and its first items are made when the factory is first needed.</summary>
        public void FromPoolableMemoryPool<TItem, TPool>(Action<MemoryPoolBinder> configure)
            where TPool : MonoPoolableMemoryPool<IMemoryPool, TItem>, new() where TItem : Component, IPoolable<IMemoryPool>, T
        {
            TFactory factory = null;
            _binder._Provide(() =>
            {
                if (factory != null)
                    return factory;
                var settings = new MemoryPoolBinder();
                configure(settings);
                var pool = new TPool();
                pool.Fill(_container, settings);
                factory = new TFactory { create = () => pool.Spawn(pool) };
                return factory;
            });
        }
    }

    public class MemoryPoolBinder
    {
        internal int initialSize;
        internal GameObject prefab;
        internal string group;

        public MemoryPoolBinder WithInitialSize(int size)
        {
            initialSize = size;
            return this;
        }

        public MemoryPoolBinder FromComponentInNewPrefab(GameObject prefab)
        {
            this.prefab = prefab;
            return this;
        }

        public MemoryPoolBinder UnderTransformGroup(string group)
        {
            this.group = group;
            return this;
        }
    }

    public class PlaceholderFactory<T>
    {
        internal Func<T> create;

        public T Create() => create();
    }

    /// <summary>Inactive items wait under the group object; the pool grows when it is empty.</summary>
    public class MonoPoolableMemoryPool<TParam1, TValue> : IMemoryPool where TValue : Component, IPoolable<TParam1>
    {
        private readonly Stack<TValue> _inactive = new Stack<TValue>();
        private DiContainer _container;
        private GameObject _prefab;
        private Transform _group;

        internal void Fill(DiContainer container, MemoryPoolBinder settings)
        {
            _container = container;
            _prefab = settings.prefab;
            _group = new GameObject(settings.group).transform;
            for (int i = 0; i < settings.initialSize; i++)
                _inactive.Push(_New());
        }

        public TValue Spawn(TParam1 param)
        {
            var item = _inactive.Count > 0 ? _inactive.Pop() : _New();
            item.gameObject.SetActive(true);
            item.OnSpawned(param);
            return item;
        }

        /// <summary>
        /// An item despawned twice is pushed a second time, where Zenject's pool rejects the
        /// repeat.
        /// </summary>
        public void Despawn(object item)
        {
            var value = (TValue)item;
            value.OnDespawned();
            value.gameObject.SetActive(false);
            value.transform.SetParent(_group);
            _inactive.Push(value);
        }

        private TValue _New()
        {
            var item = _container.InstantiatePrefab(_prefab).GetComponent<TValue>();
            item.transform.SetParent(_group);
            item.gameObject.SetActive(false);
            return item;
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        [Inject]
        protected DiContainer Container;

        public virtual void InstallBindings() { }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObject
    {
        [Inject]
        protected DiContainer Container;

        public virtual void InstallBindings() { }
    }
}
