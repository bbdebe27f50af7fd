/*
 * On its first collision with an Ice-tagged object that has a Moover, attaches itself as that
 * object's child so it moves with it. The collised flag limits this to one attachment, and
 * UnMoover moves it up one level in the hierarchy.
 */
using UnityEngine;

public class Ice : MonoBehaviour
{
    private bool inMoover;
    private bool collised;
    public float ImpulsePower = 100f;
    private void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.tag == "Ice" && col.gameObject.GetComponent<Moover>() != null && !collised)
        {
            this.transform.parent = col.gameObject.transform;
            inMoover = true;
            collised = true;
        }
    }

    public void UnMoover()
    {
        if (inMoover)
        {
            inMoover = false;
            this.transform.parent = this.transform.parent.parent;
        }
    }
}
