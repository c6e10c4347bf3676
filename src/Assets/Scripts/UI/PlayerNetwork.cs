/*
 * Netcode player object: the owning client moves it each frame from the last move input and can
 * roll a shared number with T. randomNumber is owner-written and readable by all, and every copy
 * logs its changes. Non-owners remove their PlayerInput and this component on spawn.
 */
using UnityEngine;
using Unity.Netcode;
using UnityEngine.InputSystem;

public class PlayerNetwork : NetworkBehaviour
{
    private NetworkVariable<int> randomNumber = new NetworkVariable<int>(1, NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Owner);
    [SerializeField] private float moveSpeed = 3.0f;
    
    private Vector3 _moveDir = new Vector3(0, 0, 0);


    public override void OnNetworkSpawn()
    {
        randomNumber.OnValueChanged += (int previousValue, int newValue) =>
        {
            Debug.Log(OwnerClientId + "; randomNumber:" + randomNumber.Value);
        };

        if (!IsOwner)
        {
            Destroy(gameObject.GetComponent<PlayerInput>());
            Destroy(this);
        }
    }

    private void Update()
    {
        if (!IsOwner) return;

        if (Input.GetKeyDown(KeyCode.T))
        {
            // The int overload excludes its upper bound, so the value ranges from 0 to 99.
            randomNumber.Value = Random.Range(0, 100);
        }

        // Frame-rate independent movement: direction (1,0) at speed 3 with deltaTime 0.02 moves
        // 0.06 units. Vector2 input fills x and y, so up input moves along y.
        transform.position += _moveDir * moveSpeed * Time.deltaTime;
        
    }

    public void OnMove(InputAction.CallbackContext callback)
    {
        _moveDir = callback.ReadValue<Vector2>();
    }
}
