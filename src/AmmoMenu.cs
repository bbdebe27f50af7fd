/*
 * Moves a UI element toward a target in anchored coordinates and destroys it delayToDestroy
 * seconds after Start. SetTarget stores the destination, and FixedUpdate steps toward it by speed
 * units each physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmmoMenu : MonoBehaviour
{
    private Transform target;
    public GameObject owner;
    public float speed;
    public float delayToDestroy;
    private Rigidbody2D rb;
    public Vector2 lastPos;
    RaycastHit2D lastHit;
    Vector3 lastDirection;
    Vector3 lastPosition;
    Vector3 posToMove;
    Vector3 lastPosInWorld;
    int stoppedTimes;


    RectTransform myrt;
    bool canChangeDirection = true;

    // Start is called before the first frame update
    void Start()
    {
        // posToMove defaults to zero, so until SetTarget is called the element heads for the zero
        // anchored position.
        myrt = GetComponent<RectTransform>();
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(DelayDestroyer());
        lastPos = transform.position;
        lastPosInWorld = transform.position;
    }

 

    IEnumerator DelayDestroyer()
    {
        yield return new WaitForSeconds(delayToDestroy);
        Destroy(gameObject);
    }
    void FixedUpdate()
    {
        // speed is a distance per physics step, not per second, and MoveTowards never overshoots
        // the target.
        myrt.anchoredPosition = Vector3.MoveTowards(myrt.anchoredPosition, posToMove, speed);
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        print("Che2");
        if (coll.gameObject.tag == "Untagged")
        {
            print("Che");
        }
    }

    public void SetTarget(Vector2 newTarget)
    {
        posToMove = newTarget;
    }

}
