// Stand-in for Unity UI's Selectable, Button and InputField (no pointer events here: callers invoke them).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";

        // True once Select has been called (the field then takes keyboard input in Unity).
        public bool isFocused { get; private set; }

        public void Select()
        {
            // Set at once; Unity waits for LateUpdate.
            isFocused = true;
        }
    }
}
