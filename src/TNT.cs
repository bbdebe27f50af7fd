using UnityEngine;

public class TNT : MonoBehaviour
{
    public float radius;

    /// <summary>
    /// Kills every enemy within the radius and goes.
    /// </summary>
    public void Explode()
    {
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            if (Vector3.Distance(enemy.transform.position, transform.position) <= radius)
            {
                enemy.Die();
            }
        }

        Destroy(gameObject);
    }
}
