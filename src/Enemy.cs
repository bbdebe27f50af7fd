using UnityEngine;

/// <summary>
/// A ragdoll enemy: a bullet or TNT kills it once.
/// </summary>
public class Enemy : MonoBehaviour
{
    public GameObject blood;

    private bool dead;

    /// <summary>
    /// Each hinge takes its anchor from where its connected part stands now, so the body holds together where it
    /// was placed.
    /// </summary>
    public void SetHingJoints()
    {
        foreach (HingeJoint2D joint in GetComponentsInChildren<HingeJoint2D>())
        {
            joint.anchor = joint.transform.InverseTransformPoint(joint.connectedBody.transform.position);
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Ammo")
        {
            Die();
        }
    }

    public void Die()
    {
        if (dead)
        {
            return;
        }

        dead = true;
        if (PlayerPrefs.GetInt("Blood") == 1)
        {
            blood.SetActive(true);
        }

        if (GameTest.Instance != null)
        {
            GameTest.Instance.enemysAlive--;
        }
        else
        {
            GameController.Instance.EnemyDead();
        }
    }
}
