// Plain stand-in for Unity's UI, TextMeshPro and Input System packages.
namespace UnityEngine.UI
{
    public class Button : Component { }
    public class RawImage : Component { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component { public string text = ""; }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : Component { }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal object value;
            public TValue ReadValue<TValue>() => (TValue)value;
        }
    }
}
