// Stand-in for Unity's UI, events and 2D sprite shapes (UnityEngine.UI, UnityEngine.Events, UnityEngine.U2D):
// only the members that src/, example/ and tests/ call. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners on a copied object's own components follow the copy, as a scene's listeners do.</summary>
    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(d => d.Target is Object o && map.TryGetValue(o, out Object c) ? Delegate.CreateDelegate(d.GetType(), c, d.Method) : d).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke() => calls.Cast<UnityAction>().ToList().ForEach(call => call());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0) => calls.Cast<UnityAction<T0>>().ToList().ForEach(call => call(arg0));
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);

        public void Invoke(T0 arg0, T1 arg1) => calls.Cast<UnityAction<T0, T1>>().ToList().ForEach(call => call(arg0, arg1));
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Slider : Component
    {
        /// <summary>
        /// This is a plain field. Setting it here neither clamps to the 0 to 1 range nor raises
        /// onValueChanged, unlike Unity's Slider, which does both.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteShape : Object
    {
    }

    public class SpriteShapeController : Component
    {
        public SpriteShape spriteShape;
    }
}
