/*
 * Keeps a single instance in the static field instance, destroying the GameObject of any later
 * copy, and holds a serialized PlayerNetwork reference.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInputManager : MonoBehaviour
{
    [SerializeField] private PlayerNetwork _player = null;
    private PlayerInputDriver _controls = null;
    public static PlayerInputManager instance;

    void Awake()
    {
        if (instance) 
            Destroy(gameObject);
        else
            instance = this;
    }

    private void OnEnable()
    {
        if (!_player)
            return;
    }

    private void OnDisable()
    {
        if (!_player)
            return;
    }

    private void Move(Vector2 direction)
    {
    }
}
