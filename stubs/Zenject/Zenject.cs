// Stand-in for Zenject: a small working container. Types are made through their [Inject]
// constructor, [Inject] methods are called (private ones and those of base classes, base first),
// parameters are resolved by type and [Inject(Id)]; installers bind, then the scene is injected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Resolution searches a container, then each Parent in turn, for a binding of the exact type
    /// with an equal id; AsSingle builds its instance on the first request and returns that one
    /// afterwards.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public class Binding
    {
        private readonly DiContainer _container;
        internal readonly Type Type;
        internal object Id;
        internal Func<object> Get;

        internal Binding(DiContainer container, Type type)
        {
            _container = container;
            Type = type;
        }

        public void AsSingle()
        {
            object single = null;
            Get = () => single ??= _container.Instantiate(Type);
        }

        public Binding WithId(object id)
        {
            Id = id;
            return this;
        }
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly List<Binding> _bindings = new List<Binding>();
        internal DiContainer Parent;

        public DiContainer()
        {
            BindInstance(this);
        }

        public Binding Bind<T>()
        {
            // Zenject makes a binding with no scope transient; here Get stays null until AsSingle
            // or BindInstance sets it.
            var binding = new Binding(this, typeof(T));
            _bindings.Add(binding);
            return binding;
        }

        public Binding BindInstance<T>(T instance)
        {
            var binding = Bind<T>();
            binding.Get = () => instance;
            return binding;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T), null);

        private object Resolve(Type type, object id)
        {
            for (var container = this; container != null; container = container.Parent)
                if (container._bindings.Find(x => x.Type == type && Equals(x.Id, id)) is Binding binding)
                    return binding.Get();
            throw new InvalidOperationException($"Unable to resolve {type.Name}" + (id == null ? "" : $" with id {id}"));
        }

        private object[] Arguments(MethodBase method) => method.GetParameters()
            .Select(x => Resolve(x.ParameterType, x.GetCustomAttribute<InjectAttribute>()?.Id)).ToArray();

        internal object Instantiate(Type type)
        {
            var constructors = type.GetConstructors(Members);
            var constructor = constructors.FirstOrDefault(x => x.IsDefined(typeof(InjectAttribute))) ?? constructors[0];
            var instance = constructor.Invoke(Arguments(constructor));
            Inject(instance);
            return instance;
        }

        public void Inject(object instance)
        {
            var types = new List<Type>();
            for (var type = instance.GetType(); type != null; type = type.BaseType)
                types.Insert(0, type);
            // Zenject also injects [Inject] fields and properties; this stub calls only methods.
            foreach (var method in types.SelectMany(x => x.GetMethods(Members | BindingFlags.DeclaredOnly)))
                if (method.IsDefined(typeof(InjectAttribute)))
                    method.Invoke(instance, Arguments(method));
        }
    }

    public interface IInstaller
    {
        void InstallBindings();
    }

    public abstract class MonoInstaller : MonoBehaviour, IInstaller
    {
        protected DiContainer Container { get; private set; }

        [Inject]
        private void SetContainer(DiContainer container) => Container = container;

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller<T> : ScriptableObject, IInstaller where T : ScriptableObjectInstaller<T>
    {
        protected DiContainer Container { get; private set; }

        [Inject]
        private void SetContainer(DiContainer container) => Container = container;

        public abstract void InstallBindings();
    }

    /// <summary>Gives the MonoBehaviours under it their own container, beside the scene's.</summary>
    public class GameObjectContext : MonoBehaviour
    {
        public readonly DiContainer Container = new DiContainer();
    }

    /// <summary>Starts a scene: runs its installers, then injects every MonoBehaviour of the scene before any Start.</summary>
    public class SceneContext : MonoBehaviour
    {
        public readonly DiContainer Container = new DiContainer();
        public readonly List<IInstaller> Installers = new List<IInstaller>();

        public void Run()
        {
            foreach (var installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var behaviour in Engine.Behaviours().Where(x => !(x is IInstaller)))
                ContainerOf(behaviour).Inject(behaviour);
        }

        private DiContainer ContainerOf(Component component)
        {
            for (var parent = component.transform; parent != null; parent = parent.parent)
                if (parent.GetComponent<GameObjectContext>() is GameObjectContext context)
                {
                    context.Container.Parent = Container;
                    return context.Container;
                }
            return Container;
        }
    }
}

namespace Zenject.SpaceFighter
{
}
