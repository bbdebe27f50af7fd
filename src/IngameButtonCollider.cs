/*
 * Calls Use on the linked button when an Ammo-, Enemy- or Ice-tagged object hits this collider.
 */
using UnityEngine;

public class IngameButtonCollider : MonoBehaviour
{
    public IngameButton ingb;
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Ammo" || coll.gameObject.tag == "Enemy" || coll.gameObject.tag == "Ice")
        {
            ingb.Use();
        }
    }
}
