/*
 * Moves the player's CharacterController along camera-relative input in FixedUpdate while fly mode
 * is on and the developer console is closed. SwitchModes toggles the mode, sets PlayerMovement's
 * GodMode and clears its ladder and platform references; on entry it also clears ground, water,
 * fall and ledge state. Start caches the components that SwitchModes uses, so it must run first.
 */
using UnityEngine;

/// <summary>
/// Developer fly mode for the local player, moved in FixedUpdate.
/// </summary>
public class PlayerDevmode : Singleton<PlayerDevmode>
{
    #region Devmode
    private PlayerMovement _playerMovement;
    float curSpeed = 0f;
    public bool startInFlyMode = false;
    public KeyCode toggleMode = KeyCode.G;
    public KeyCode flyUp = KeyCode.E;
    public KeyCode flyDown = KeyCode.Q;

    private bool _inFlyMode;
    private Transform _camera;
    private CharacterController _characterController;

    public float minFlySpeed = 2f;
    public float nrmFlySpeed = 6f;
    public float maxFlySpeed = 15f;
    public bool InFlyMode
    {
        get
        {
            return _inFlyMode;
        }
    }

    #endregion Devmode

    void Start()
    {
        _camera = Cameras.Main.transform;
        _characterController = GetComponent<CharacterController>();
        _playerMovement = GetComponent<PlayerMovement>();
        _inFlyMode = startInFlyMode;
    }

    void FixedUpdate()
    {
        if (!_inFlyMode)
            return;

        if (DeveloperConsoleUI.Instance && DeveloperConsoleUI.Instance.IsOpen) return;

        float mouseFwd = CInput.GetAxis("Horizontal");
        float mouseSide = CInput.GetAxis("Vertical");

        curSpeed = nrmFlySpeed;

        // Control is checked last, so holding both Sprint and LeftControl flies at the minimum
        // speed.
        if (CInput.GetKey("Sprint"))
            curSpeed = maxFlySpeed;
        if (Input.GetKey(KeyCode.LeftControl))
            curSpeed = minFlySpeed;
        Vector3 wantedinput = new Vector3(mouseFwd, 0, mouseSide);
        // Input is turned into camera space, so forward follows the view's pitch. flyUp wins over
        // flyDown, and the sum is not normalized: forward 1 with flyUp at speed 6, looking level,
        // moves (0, 6, 6) per second.
        wantedinput = _camera.TransformDirection(wantedinput);

        if (Input.GetKey(flyUp))
            wantedinput = wantedinput + Vector3.up;
        else if (Input.GetKey(flyDown))
            wantedinput = wantedinput + (-Vector3.up);

        // Time.deltaTime inside FixedUpdate is the fixed step, so the move below covers curSpeed
        // units per second.
        wantedinput *= curSpeed;
        //finally, move the character
        _characterController.Move(wantedinput * Time.deltaTime);
    }

    public void SwitchModes()
    {
        if (!_inFlyMode)
        {
            _playerMovement.GodMode = true;
            _playerMovement.falling = false;
            _playerMovement.grounded = false;
            _playerMovement.inWater = false;
            _playerMovement.activePlatform = null;
            _playerMovement.activeLadder = null;
            _playerMovement.activeLedge = null;       
            _inFlyMode = true;
        }
        else if (_inFlyMode)
        {
            _playerMovement.activeLadder = null;
            _playerMovement.activePlatform = null;
            _playerMovement.GodMode = false;
            _inFlyMode = false;
        }
    }
}
