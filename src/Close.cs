using UnityEngine;

/// <summary>
/// A popup that its button closes; the "new character" one shows the character.
/// </summary>
public class Close : MonoBehaviour
{
    public Transform charParent;

    public void SpawnChar(int skin)
    {
        Instantiate(MenuController.Instance.shop_skinsPrefabs[skin], charParent);
    }

    public void CloseWindow()
    {
        Destroy(gameObject);
    }
}
