using UnityEngine;

/// <summary>
/// The gunman of a level: a tap turns his arm toward the point and fires one bullet while the level has ammo;
/// in the level test harness he fires without counting ammo.
/// </summary>
public class Player : MonoBehaviour
{
    public Transform arm;
    public Transform muzzle;
    public GameObject ammoPrefab;

    private void Update()
    {
        bool test = GameTest.Instance != null;
        if (Input.GetKeyDown(KeyCode.Mouse0) && (test || (GameController.Instance.gameStarted && GameController.Instance.curAmmo > 0)))
        {
            Vector3 target = transform.InverseTransformPoint(Input.mousePosition) - arm.localPosition;
            arm.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg);
            AmmoBehaviour.Fire(ammoPrefab, gameObject, muzzle.position, muzzle.position - arm.position);

            if (!test)
            {
                GameController.Instance.AmmoDecrease();
            }
        }
    }
}
