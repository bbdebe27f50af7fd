using UnityEngine;

/// <summary>
/// A bullet (tag "Ammo"): flies along the direction it is fired in and removes itself after lifeTime; its owner is
/// not hit by it.
/// </summary>
public class AmmoBehaviour : MonoBehaviour
{
    public GameObject owner;
    public float speed;
    public float lifeTime;

    public static void Fire(GameObject prefab, GameObject owner, Vector3 position, Vector3 direction)
    {
        AmmoBehaviour ammo = Instantiate(prefab).GetComponent<AmmoBehaviour>();
        ammo.owner = owner;
        ammo.transform.position = position;
        ammo.GetComponent<Rigidbody2D>().velocity = direction.normalized * ammo.speed;
        Destroy(ammo.gameObject, ammo.lifeTime);
    }
}
