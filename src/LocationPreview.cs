/*
 * Shows a chapter intro card. Setup fills in the location's image, chapter number and name, adds
 * the saved character and that location's enemy, then the card removes itself after 5.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocationPreview : MonoBehaviour
{
    //Ui preview
    public Sprite[] locationSprites;
    public GameObject[] enemys;
    public GameObject[] characters;
    public string[] locationNames;
    public Text chapterName;
    public Text locationName;
    public Transform charParent;
    public Transform enemParent;

    public void Setup(int location)
    {
        GetComponent<Image>().sprite = locationSprites[location];
        // Chapter numbers are shown 1-based, so location 0 reads "CHAPTER 1".
        chapterName.text = "CHAPTER " + (location + 1).ToString();
        locationName.text = locationNames[location];
        Instantiate(characters[PlayerPrefs.GetInt("Character")], charParent);
        // The enemy shown comes from the location index, so enemys needs an entry for every
        // location.
        Instantiate(enemys[location], enemParent);

        StartCoroutine(DestroyDelay());
    }

    IEnumerator DestroyDelay()
    {
        yield return new WaitForSeconds(5.1f);

        Destroy(gameObject);
    }
}
