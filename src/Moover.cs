using UnityEngine;

/// <summary>
/// Moves its object back and forth between its start and start + offset; Ice that touches it rides along.
/// </summary>
public class Moover : MonoBehaviour
{
    public Vector3 offset;
    public float speed;

    private Vector3 start;
    private bool back;

    private void Start()
    {
        start = transform.localPosition;
    }

    private void FixedUpdate()
    {
        Vector3 target = back ? start : start + offset;
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, speed * Time.fixedDeltaTime);
        if (Vector3.Distance(transform.localPosition, target) == 0f)
        {
            back = !back;
        }
    }
}
