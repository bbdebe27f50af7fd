using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Duel intro card: both characters and nicknames on the location's background, gone when the duel begins.
/// </summary>
public class OnlinePreview : MonoBehaviour
{
    public GameObject[] characters;
    public Transform charParent;
    public Transform enemyParent;
    public Text playerNick;
    public Text enemyNick;
    public Image background;
    // As long as GameController waits before the duel begins.
    public float lifeTime;

    public void Setup(int charId, int enemyId, int location)
    {
        Instantiate(characters[charId], charParent);
        Instantiate(characters[enemyId], enemyParent);
        playerNick.text = PlayerPrefs.GetString("Nickname");
        enemyNick.text = GameController.Instance.EnNickname;
        background.sprite = MenuController.Instance.levelsBg[location];

        StartCoroutine(DestroyDelay());
    }

    IEnumerator DestroyDelay()
    {
        yield return new WaitForSeconds(lifeTime);

        Destroy(gameObject);
    }
}
