// Plain stand-in for Unity's UI, TextMeshPro and Input System packages.
namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick = new();

        public class ButtonClickedEvent
        {
            private System.Action calls;
            public void AddListener(System.Action call) => calls += call;
            public void Invoke() => calls?.Invoke();
        }
    }

    public class RawImage : Component { public Texture2D texture; }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component { public string text; }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : Component { }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal object value;
            /// <summary>
            /// ReadValue only casts the value set on the context, and no input device is read.
            /// </summary>
            public TValue ReadValue<TValue>() => (TValue)value;
        }
    }
}
