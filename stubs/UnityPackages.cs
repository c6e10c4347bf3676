// Plain stand-in for the Unity packages that the scripts use beside the engine: UI, TextMeshPro and the Input System.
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
