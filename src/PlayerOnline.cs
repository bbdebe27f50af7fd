using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A duelist. Against the computer the player aims by tapping and the computer fires once at a random moment of
/// each turn; in one-vs-one each player aims with a slider, and moving it arms that player.
/// </summary>
public class PlayerOnline : MonoBehaviour
{
    public static PlayerOnline Instance;

    public bool isPlayer;
    public bool OneVsOneMode;
    public bool readyToShoot;
    public PlayerOnline secondPlayer;
    // The arm's angle limits.
    public float eulersMin;
    public float eulersMax;

    public Transform arm;
    public Transform muzzle;
    public GameObject ammoPrefab;
    public Text nickText;

    private Slider joystick;
    private float joystickValue;
    private float shootAt;
    private bool shot;
    private bool dead;

    /// <summary>
    /// The player is set up first and becomes Instance; the other becomes its secondPlayer.
    /// </summary>
    public void Setup(string nick, bool player, bool oneVsOne)
    {
        nickText.text = nick;
        OneVsOneMode = oneVsOne;
        if (player)
        {
            Instance = this;
            joystick = MenuController.Instance.joy_pl1;
        }
        else
        {
            Instance.secondPlayer = this;
            joystick = MenuController.Instance.joy_pl2;
            ResetShoot();
        }

        joystickValue = joystick.value;
    }

    private void Update()
    {
        // The level's markers carry this script for their limits only.
        if (Instance == null || (this != Instance && this != Instance.secondPlayer) || !GameController.Instance.gameStarted)
        {
            return;
        }

        if (OneVsOneMode)
        {
            if (joystick.value != joystickValue)
            {
                joystickValue = joystick.value;
                readyToShoot = true;
                Aim(Mathf.Lerp(eulersMin, eulersMax, joystickValue));
            }
        }
        else if (isPlayer)
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                Vector3 target = transform.InverseTransformPoint(Input.mousePosition) - arm.localPosition;
                Aim(Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg);
            }
        }
        else if (!shot && GameController.Instance.onlineTimer <= shootAt)
        {
            shot = true;
            Aim(Random.Range(eulersMin, eulersMax));
            Shoot();
        }
    }

    private void Aim(float angle)
    {
        arm.localRotation = Quaternion.Euler(0, 0, Mathf.Clamp(angle, eulersMin, eulersMax));
    }

    /// <summary>
    /// Disarms, and lets the computer fire again at a new moment of the next turn.
    /// </summary>
    public void ResetShoot()
    {
        readyToShoot = false;
        shot = false;
        shootAt = Random.Range(0.5f, 9.5f);
    }

    /// <summary>
    /// The first player's shot spends ammo here; OnlineTimerOut does it for the second player's.
    /// </summary>
    public void Shoot()
    {
        AmmoBehaviour.Fire(ammoPrefab, gameObject, muzzle.position, muzzle.position - arm.position);
        if (this == Instance)
        {
            GameController.Instance.AmmoDecrease();
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Ammo" && col.gameObject.GetComponent<AmmoBehaviour>().owner != gameObject && !dead)
        {
            dead = true;
            if (isPlayer)
            {
                GameController.Instance.PlayerDead();
            }
            else
            {
                GameController.Instance.EnemyDead();
            }
        }
    }
}
