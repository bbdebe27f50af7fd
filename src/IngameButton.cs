/*
 * One-shot switch: the first Use swaps the sprites and then hides, explodes or shows the linked
 * object, depending on type.
 */
using UnityEngine;

public class IngameButton : MonoBehaviour
{
    public enum ButtonType
    {
        deactivate,
        tnt,
        activate
    }

    public ButtonType type;
    public GameObject interactionObject;
    

    public bool used;

    public GameObject usedSprite;
    public GameObject unUsedSprite;


    public void Use()
    {
        // Later calls do nothing, so each button acts only once.
        if (!used)
        {
            used = true;
            usedSprite.SetActive(true);
            unUsedSprite.SetActive(false);

            if(type == ButtonType.deactivate)
            {
                interactionObject.SetActive(false);
            }
            else if(type == ButtonType.tnt)
            {
                interactionObject.GetComponent<TNT>().Explode();
            }
            else if(type == ButtonType.activate)
            {
                interactionObject.SetActive(true);
            }
        }
    }
}
