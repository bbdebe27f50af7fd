/*
 * Each left click fires a copy of the online ammo prefab from the ammo position toward the target
 * position, and each physics step turns the hand to face the mouse.
 */
using UnityEngine;

public class PlayerMenu : MonoBehaviour
{
    public RectTransform charHand;
    public RectTransform ammoPos;
    public RectTransform targetPos;
    public GameObject onlineAmmo;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
GameObject ammoMenu = Instantiate(onlineAmmo, ammoPos.transform);
            ammoMenu.transform.parent = MenuController.Instance.transform;
            GameObject targetMarker = new GameObject();
            targetMarker.AddComponent<RectTransform>();
            // Placing the marker under the target's parent with zero anchors makes it take the
            // target's spot; moving it to the menu then keeps that world spot, so SetTarget gets
            // the target in the menu's coordinates.
            targetMarker.transform.parent = targetPos.transform.parent;
            RectTransform markerRect = targetMarker.GetComponent<RectTransform>();
            markerRect.anchorMax = Vector2.zero;
            markerRect.anchorMin = Vector2.zero;
            markerRect.anchoredPosition = targetPos.anchoredPosition;
            targetMarker.transform.parent = MenuController.Instance.transform;
            AmmoMenu ammoMenuScript = ammoMenu.GetComponent<AmmoMenu>();
            ammoMenuScript.SetTarget(markerRect.anchoredPosition);
            // The marker exists only for this conversion.
            Destroy(targetMarker);
        }
    }

    private void FixedUpdate()
    {
        Vector3 localPoint = transform.InverseTransformPoint(Input.mousePosition);
        // Atan2(x, y) measures from the up axis, so a cursor straight right gives 90°, and the
        // hand's z rotation becomes -90 + 73 = -17.
        float radians = Mathf.Atan2(localPoint.x, localPoint.y);
        var degrees = radians * Mathf.Rad2Deg;
        charHand.rotation = Quaternion.Euler(0, 0, (-degrees+73));
    }
}
