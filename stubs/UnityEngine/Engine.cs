// Stand-in for Unity's player loop: frames, the life cycle of behaviours, coroutines, Destroy,
// Instantiate, Time and Input. Engine is the host's side: the example and the tests press keys
// and run frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a fixed 0.02-second frame. Each Step calls pending Start methods, then exactly one
    /// FixedUpdate, then the coroutines waiting on WaitForFixedUpdate, then Update, then the other
    /// coroutines, and applies Destroy only at the end. Unlike Unity, FixedUpdate never runs more
    /// or fewer than once a frame, and LateUpdate and OnDisable are never called.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static int Frame { get; private set; }
        /// <summary>Set by Application.Quit; the host's loop ends on it.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>The clips played as one-shots since the host last cleared the list.</summary>
        public static readonly List<string> SoundsPlayed = new List<string>();
        /// <summary>Exceptions thrown by the scripts, logged and caught as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<GameObject> ToDestroy = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        static int NextId;

        public static IReadOnlyList<GameObject> RootObjects => Roots;

        /// <summary>Forgets every object, so a new scene can be built.</summary>
        public static void Reset()
        {
            Roots.Clear(); Behaviours.Clear(); Coroutines.Clear(); ToDestroy.Clear();
            SoundsPlayed.Clear(); Errors.Clear();
            Input.Pending.Clear(); Input.Down.Clear();
            Frame = 0; Time.time = 0; QuitRequested = false;
        }

        /// <summary>The key is down in the next frame only.</summary>
        public static void Press(KeyCode _key) => Input.Pending.Add(_key);

        public static void Run(float _seconds)
        {
            int _frames = (int)Math.Round(_seconds / FrameTime);
            for (int i = 0; i < _frames && !QuitRequested; i++)
                Step();
        }

        public static void Step()
        {
            Frame++;
            Time.time = Frame * FrameTime;
            Input.Down.UnionWith(Input.Pending);
            Input.Pending.Clear();

            foreach (MonoBehaviour _mb in Behaviours.ToList())
            {
                if (!_mb.Started && Ready(_mb))
                {
                    _mb.Started = true;
                    Call(_mb, "Start");
                }
            }
            foreach (MonoBehaviour _mb in Behaviours.ToList())
                if (_mb.Started && Ready(_mb)) Call(_mb, "FixedUpdate");
            ResumeCoroutines(true);
            foreach (MonoBehaviour _mb in Behaviours.ToList())
                if (_mb.Started && Ready(_mb)) Call(_mb, "Update");
            ResumeCoroutines(false);

            Input.Down.Clear();
            foreach (GameObject _go in ToDestroy.ToList())
                DestroyNow(_go);
            ToDestroy.Clear();
        }

        static bool Ready(MonoBehaviour _mb) => !_mb.Destroyed && _mb.Awoken && _mb.gameObject.activeInHierarchy && _mb.ReadyFrame < Frame;

        #region Life cycle

        internal static void Register(MonoBehaviour _mb)
        {
            _mb.Id = ++NextId;
            Behaviours.Add(_mb);
        }

        /// <summary>Recomputes activeInHierarchy below _go; what wakes gets Awake and OnEnable in creation order.</summary>
        internal static void Refresh(GameObject _go)
        {
            List<MonoBehaviour> _woken = new List<MonoBehaviour>();
            Recompute(_go, _woken);
            Wake(_woken.OrderBy(_mb => _mb.Id).ToList());
        }

        static void Recompute(GameObject _go, List<MonoBehaviour> _woken)
        {
            Transform _parent = _go.transform.parent;
            bool _active = _go.activeSelf && (_parent == null || _parent.gameObject.activeInHierarchy);
            if (_active == _go.activeInHierarchy)
                return;
            _go.activeInHierarchy = _active;
            foreach (MonoBehaviour _mb in _go.Components.OfType<MonoBehaviour>())
            {
                // Deactivating an object stops its behaviours' coroutines without calling
                // OnDisable, whereas Unity calls OnDisable. Reactivating it calls OnEnable again.
                if (_active) _woken.Add(_mb);
                else StopCoroutines(_mb);
            }
            foreach (Transform _child in _go.transform.Children.ToList())
                Recompute(_child.gameObject, _woken);
        }

        internal static void Wake(List<MonoBehaviour> _behaviours)
        {
            foreach (MonoBehaviour _mb in _behaviours)
            {
                if (_mb.Destroyed || !_mb.gameObject.activeInHierarchy)
                    continue;
                if (!_mb.Awoken)
                {
                    _mb.Awoken = true;
                    Call(_mb, "Awake");
                }
                _mb.ReadyFrame = Frame;
                Call(_mb, "OnEnable");
            }
        }

        static void Call(MonoBehaviour _mb, string _method)
        {
            Type _type = _mb.GetType();
            if (!Methods.TryGetValue((_type, _method), out MethodInfo _info))
            {
                for (Type t = _type; t != null && _info == null; t = t.BaseType)
                    _info = t.GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Methods[(_type, _method)] = _info;
            }
            if (_info == null)
                return;
            try { _info.Invoke(_mb, null); }
            catch (TargetInvocationException _e) { LogError(_e.InnerException); }
        }

        static void LogError(Exception _e)
        {
            Errors.Add(_e);
            Console.Error.WriteLine(_e);
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            Coroutine _co = new Coroutine { Owner = _owner, Routine = _routine };
            Coroutines.Add(_co);
            Resume(_co);
            return _co;
        }

        internal static void StopCoroutine(Coroutine _co)
        {
            if (_co == null) return;
            _co.Done = true;
            Coroutines.Remove(_co);
        }

        static void StopCoroutines(MonoBehaviour _owner)
        {
            foreach (Coroutine _co in Coroutines.Where(_c => _c.Owner == _owner).ToList())
                StopCoroutine(_co);
        }

        static void ResumeCoroutines(bool _fixedStep)
        {
            foreach (Coroutine _co in Coroutines.ToList())
            {
                if (_co.Done || _co.LastFrame >= Frame || (_co.Wait is WaitForFixedUpdate) != _fixedStep)
                    continue;
                // A yielded Coroutine, IEnumerator or null falls to the default case and resumes
                // in the next frame. Unity would instead wait for a nested coroutine to finish.
                bool _ready = _co.Wait switch
                {
                    WaitForSeconds _w => Time.time >= _co.ResumeAt - 0.0001f,
                    WaitUntil _w => _w.Predicate(),
                    _ => true,
                };
                if (_ready && !_co.Done)
                    Resume(_co);
            }
        }

        static void Resume(Coroutine _co)
        {
            _co.LastFrame = Frame;
            try
            {
                if (!_co.Routine.MoveNext())
                {
                    StopCoroutine(_co);
                    return;
                }
            }
            catch (Exception _e)
            {
                LogError(_e);
                StopCoroutine(_co);
                return;
            }
            _co.Wait = _co.Routine.Current;
            if (_co.Wait is WaitForSeconds _seconds)
                _co.ResumeAt = Time.time + _seconds.Seconds;
        }

        #endregion

        #region Destroy and Instantiate

        internal static void Destroy(Object _obj)
        {
            // Only a GameObject is queued. Destroying a component does nothing here, whereas Unity
            // removes that component.
            if (_obj is GameObject _go && _go && !ToDestroy.Contains(_go))
                ToDestroy.Add(_go);
        }

        static void DestroyNow(GameObject _go)
        {
            if (_go.Destroyed) return;
            foreach (Transform _t in _go.transform.Tree().Reverse())
            {
                foreach (Component _c in _t.gameObject.Components)
                {
                    if (_c is MonoBehaviour _mb)
                    {
                        if (_mb.Awoken) Call(_mb, "OnDestroy");
                        StopCoroutines(_mb);
                        Behaviours.Remove(_mb);
                    }
                    _c.Destroyed = true;
                }
                _t.gameObject.Destroyed = true;
            }
            if (_go.transform.parent != null) _go.transform.parent.Children.Remove(_go.transform);
            else Roots.Remove(_go);
        }

        /// <summary>
        /// Copies the tree with its components and public fields; a field that points inside the
        /// tree points at the copy. The copy wakes if its new parent is active.
        /// </summary>
        internal static T Instantiate<T>(T _original, Transform _parent) where T : Object
        {
            GameObject _source = _original as GameObject ?? ((Component)(Object)_original).gameObject;
            Dictionary<Object, Object> _map = new Dictionary<Object, Object>();
            GameObject _copy = CopyTree(_source, null, _map);
            _copy.name = _source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> _pair in _map.ToList())
                if (_pair.Key is Component _from && !(_from is Transform))
                    CopyFields(_from, (Component)_pair.Value, _map);
            _copy.transform.SetParent(_parent, false);
            _copy.SetActive(_source.activeSelf);
            return (T)_map[_original];
        }

        static GameObject CopyTree(GameObject _source, Transform _parent, Dictionary<Object, Object> _map)
        {
            GameObject _copy = new GameObject(_source.name, _source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            _copy.activeSelf = _copy.activeInHierarchy = false;
            if (_parent != null) _copy.transform.SetParent(_parent, false);
            _map[_source] = _copy;
            _map[_source.transform] = _copy.transform;
            _copy.transform.localPosition = _source.transform.localPosition;
            _copy.transform.eulerAngles = _source.transform.eulerAngles;
            _copy.transform.localScale = _source.transform.localScale;
            if (_source.transform is RectTransform _rect)
                ((RectTransform)_copy.transform).anchoredPosition = _rect.anchoredPosition;
            foreach (Component _c in _source.Components.Where(_c => !(_c is Transform)))
                _map[_c] = _copy.AddComponent(_c.GetType());
            foreach (Transform _child in _source.transform.Children)
                CopyTree(_child.gameObject, _copy.transform, _map).activeSelf = _child.gameObject.activeSelf;
            return _copy;
        }

        static void CopyFields(Component _from, Component _to, Dictionary<Object, Object> _map)
        {
            // Only public fields are copied. Private [SerializeField] fields, lists, arrays of
            // non-Object elements and other reference types keep their defaults, whereas Unity's
            // Instantiate copies every serialized field.
            foreach (FieldInfo _field in _from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object _value = _field.GetValue(_from);
                if (_value is Object _obj)
                    _field.SetValue(_to, _map.TryGetValue(_obj, out Object _inside) ? _inside : _obj);
                else if (_value is Object[] _array)
                {
                    Array _mapped = Array.CreateInstance(_array.GetType().GetElementType(), _array.Length);
                    for (int i = 0; i < _array.Length; i++)
                        _mapped.SetValue(_array[i] != null && _map.TryGetValue(_array[i], out Object _m) ? _m : _array[i], i);
                    _field.SetValue(_to, _mapped);
                }
                else if (_value == null || _value is string || _field.FieldType.IsValueType)
                    _field.SetValue(_to, _value);
            }
        }

        #endregion
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// This is always FrameTime, in Update too, where Unity gives the real time since the last
        /// frame.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Pending = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode _key) => Down.Contains(_key);
        /// <summary>
        /// Keys are never held, so this is true only in the frame after Press. Unity reports any
        /// key being held down.
        /// </summary>
        public static bool anyKey => Down.Count > 0;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
        JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal object Wait;
        internal float ResumeAt;
        internal int LastFrame;
        internal bool Done;
    }

    /// <summary>Waits in game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float _seconds) { Seconds = _seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> Predicate;
        public WaitUntil(Func<bool> _predicate) { Predicate = _predicate; }
    }
}
