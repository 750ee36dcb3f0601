/*
 * Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): the state of
 * the components the scripts set (colour, text, fill, slider value, button clicks). Nothing is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mListeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in mListeners.ToList()) call();
        }

        // A clone made by Instantiate calls the clone's own scripts, as a prefab's wired click does.
        internal UnityEvent CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var call in mListeners)
            {
                copy.mListeners.Add(call.Target is Object o && map.TryGetValue(o, out var mapped)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method)
                    : call);
            }
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public FontStyle fontStyle = FontStyle.Normal;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class GridLayoutGroup : UIBehaviour
    {
    }
}
