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
            GameObject childTransform = new GameObject();
            childTransform.AddComponent<RectTransform>();
            childTransform.transform.parent = targetPos.transform.parent;
            RectTransform item = childTransform.GetComponent<RectTransform>();
            item.anchorMax = Vector2.zero;
            item.anchorMin = Vector2.zero;
            item.anchoredPosition = targetPos.anchoredPosition;
            childTransform.transform.parent = MenuController.Instance.transform;
            AmmoMenu ammoMenuScript = ammoMenu.GetComponent<AmmoMenu>();
            ammoMenuScript.SetTarget(item.anchoredPosition);
            Destroy(childTransform);
        }
    }

    private void FixedUpdate()
    {
        Vector3 localPoint = transform.InverseTransformPoint(Input.mousePosition);
        float r = Mathf.Atan2(localPoint.x, localPoint.y);
        var a = r * (Mathf.Rad2Deg);
        charHand.rotation = Quaternion.Euler(0, 0, (-a+73));
    }
}
