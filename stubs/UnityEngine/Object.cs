// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, Transform, RectTransform). It is not Unity: it holds only the
// members that the game's scripts and the example call, and Engine runs their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool Destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object _obj) => ReferenceEquals(_obj, null) || _obj.Destroyed;

        /// <summary>Null and destroyed objects are alike false, as in Unity.</summary>
        public static implicit operator bool(Object _obj) => !IsNull(_obj);

        public static bool operator ==(Object _a, Object _b)
        {
            if (IsNull(_a) || IsNull(_b))
                return IsNull(_a) && IsNull(_b);
            return ReferenceEquals(_a, _b);
        }

        public static bool operator !=(Object _a, Object _b) => !(_a == _b);
        public override bool Equals(object _other) => _other is Object _obj ? this == _obj : _other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object _obj) => Engine.Destroy(_obj);

        public static T Instantiate<T>(T _original, Transform _parent) where T : Object => Engine.Instantiate(_original, _parent);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy { get; internal set; } = true;

        public GameObject(string _name, params Type[] _components)
        {
            name = _name;
            transform = _components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.Attach(this);
            Components.Add(transform);
            Engine.Roots.Add(this);
            foreach (Type _type in _components)
                if (!typeof(Transform).IsAssignableFrom(_type))
                    AddComponent(_type);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type _type)
        {
            Component _component = (Component)Activator.CreateInstance(_type, true);
            _component.Attach(this);
            Components.Add(_component);
            if (_component is MonoBehaviour _behaviour)
            {
                Engine.Register(_behaviour);
                if (activeInHierarchy)
                    Engine.Wake(new List<MonoBehaviour> { _behaviour });
            }
            return _component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public void SetActive(bool _active)
        {
            if (activeSelf == _active)
                return;
            activeSelf = _active;
            Engine.Refresh(this);
        }

        /// <summary>The first active object of that name, searched in hierarchy order.</summary>
        public static GameObject Find(string _name) =>
            Engine.Roots.SelectMany(_root => _root.transform.Tree()).Select(_t => _t.gameObject)
                .FirstOrDefault(_go => _go.activeInHierarchy && _go.name == _name);
    }

    public class Component : Object
    {
        GameObject _gameObject;

        internal void Attach(GameObject _owner) => _gameObject = _owner;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T _component)
        {
            _component = GetComponent<T>();
            return _component != null;
        }
    }

    public class Behaviour : Component { }

    /// <summary>
    /// Awake, OnEnable, Start, FixedUpdate, Update and OnDestroy are found by name and called by
    /// Engine, as Unity does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal int Id;
        internal bool Awoken, Started;
        /// <summary>The frame in which it was last enabled; Start and Update wait for the next.</summary>
        internal int ReadyFrame;

        public Coroutine StartCoroutine(IEnumerator _routine) => Engine.StartCoroutine(this, _routine);
        public void StopCoroutine(Coroutine _routine) => Engine.StopCoroutine(_routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    /// <summary>
    /// Positions add up the parents' positions; rotation and scale are kept but do not move the
    /// children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform _newParent, bool _worldPositionStays = true)
        {
            Vector3 _world = position;
            if (_parent != null) _parent.Children.Remove(this);
            else Engine.Roots.Remove(gameObject);
            _parent = _newParent;
            if (_parent != null) _parent.Children.Add(this);
            else Engine.Roots.Add(gameObject);
            if (_worldPositionStays)
                position = _world;
            Engine.Refresh(gameObject);
        }

        /// <summary>This transform and all below it, in hierarchy order.</summary>
        public IEnumerable<Transform> Tree() => new[] { this }.Concat(Children.ToList().SelectMany(_child => _child.Tree()));

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}
