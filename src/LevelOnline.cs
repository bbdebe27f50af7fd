/*
 * Fills an online arena. The location index picks both the background sprite and the ground shape,
 * and the player and opponent are placed on the Char1 and Char2 markers. Against the computer the
 * sides are chosen by coin flip; in one-vs-one the player goes on whichever marker is further
 * left. The opponent copies the rotation limits of its marker's PlayerOnline, and each character's
 * Setup gets a nickname plus two flags, the first of which is true only for the player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public class LevelOnline : MonoBehaviour
{
    [Header("Prefabs")]
    public SpriteShape[] shapes;
    public Sprite[] bgs;

    [Header("Char")]
    public GameObject Char1;
    public GameObject Char2;

    [Header("Components")]
    public List<SpriteShapeController> grounds;
    public List<SpriteRenderer> backgrounds;

    [Header("Parameters")]
    public int ammo;

    /// <summary>
    /// location must be a valid index into both bgs and shapes; charNumb and enNumb index
    /// GameController's onlineCharPrefabs.
    /// </summary>
    public void SetupOnline(int location, int charNumb, int enNumb, string enNick, bool OneVsOne)
    {
        foreach (SpriteRenderer spr in backgrounds)
        {
            spr.sprite = bgs[location];
        }

        foreach (SpriteShapeController spc in grounds)
        {
            spc.spriteShape = shapes[location];
        }

        if (!OneVsOne)
        {
            // Random.Range(0, 2) returns 0 or 1, so each side is equally likely.
            if (Random.Range(0,2) == 0)
            {
                GameObject newChar = Instantiate(GameController.Instance.onlineCharPrefabs[charNumb], transform);
                // Marks this instance as the player before Setup runs.
                newChar.GetComponent<PlayerOnline>().isPlayer = true;

                newChar.transform.localPosition = Char1.transform.localPosition;

                // The marker's full scale is copied, so a mirrored marker mirrors the character.
                newChar.transform.localScale = Char1.transform.localScale;

                if (!OneVsOne)
                {
                    // Takes the player's nickname from the saved name.
                    newChar.GetComponent<PlayerOnline>().Setup(PlayerPrefs.GetString("Nickname"), true, false);
                }
                else
                {
                    newChar.GetComponent<PlayerOnline>().Setup("Player 1", true, true);
                }

                GameObject newEnemy = Instantiate(GameController.Instance.onlineCharPrefabs[enNumb], transform);


                newEnemy.transform.localPosition = Char2.transform.localPosition;
                newEnemy.transform.localScale = Char2.transform.localScale;

                // Only the opponent gets its marker's eulersMin and eulersMax here.
                newEnemy.GetComponent<PlayerOnline>().eulersMin = Char2.GetComponent<PlayerOnline>().eulersMin;
                newEnemy.GetComponent<PlayerOnline>().eulersMax = Char2.GetComponent<PlayerOnline>().eulersMax;

                if (!OneVsOne)
                {
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, false);
                }
                else
                {
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, true);
                }
            }
            else
            {
                // Mirror of the branch above: the player stands on Char2 and the opponent on Char1
                // with Char1's limits.
                GameObject newChar = Instantiate(GameController.Instance.onlineCharPrefabs[charNumb], transform);
                newChar.GetComponent<PlayerOnline>().isPlayer = true;
                newChar.transform.localPosition = Char2.transform.localPosition;

                newChar.transform.localScale = Char2.transform.localScale;

                if (!OneVsOne)
                {
                    newChar.GetComponent<PlayerOnline>().Setup(PlayerPrefs.GetString("Nickname"), true, false);
                }
                else
                {
                    newChar.GetComponent<PlayerOnline>().Setup("Player 1", true, true);
                }
                GameObject newEnemy = Instantiate(GameController.Instance.onlineCharPrefabs[enNumb], transform);

                newEnemy.transform.localPosition = Char1.transform.localPosition;
                newEnemy.transform.localScale = Char1.transform.localScale;

                newEnemy.GetComponent<PlayerOnline>().eulersMin = Char1.GetComponent<PlayerOnline>().eulersMin;
                newEnemy.GetComponent<PlayerOnline>().eulersMax = Char1.GetComponent<PlayerOnline>().eulersMax;

                if (!OneVsOne)
                {
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, false);
                }
                else
                {
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, true);
                }
            }
        }
        else
        {
            bool setChar1 = false;

            // Compares world x positions; if they are equal, the player goes on Char2.
            if (Char1.transform.position.x < Char2.transform.position.x)
            {
                setChar1 = true;
            }
            else
            {
                setChar1 = false;
            }

            if (setChar1)
            {
                GameObject newChar = Instantiate(GameController.Instance.onlineCharPrefabs[charNumb], transform);
                newChar.GetComponent<PlayerOnline>().isPlayer = true;

                newChar.transform.localPosition = Char1.transform.localPosition;

                newChar.transform.localScale = Char1.transform.localScale;

                if (!OneVsOne)
                {
                    newChar.GetComponent<PlayerOnline>().Setup(PlayerPrefs.GetString("Nickname"), true, false);
                }
                else
                {
                    // In one-vs-one the first character is named "Player 1", and its Setup's last
                    // flag is true.
                    newChar.GetComponent<PlayerOnline>().Setup("Player 1", true, true);
                }

                GameObject newEnemy = Instantiate(GameController.Instance.onlineCharPrefabs[enNumb], transform);


                newEnemy.transform.localPosition = Char2.transform.localPosition;
                newEnemy.transform.localScale = Char2.transform.localScale;

                newEnemy.GetComponent<PlayerOnline>().eulersMin = Char2.GetComponent<PlayerOnline>().eulersMin;
                newEnemy.GetComponent<PlayerOnline>().eulersMax = Char2.GetComponent<PlayerOnline>().eulersMax;

                if (!OneVsOne)
                {
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, false);
                }
                else
                {
                    // The opponent is set up with the name passed in and the one-vs-one flag.
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, true);
                }
            }
            else
            {
                // Char1 is not further left, so the player takes Char2 and the opponent takes
                // Char1 with its limits.
                GameObject newChar = Instantiate(GameController.Instance.onlineCharPrefabs[charNumb], transform);
                newChar.GetComponent<PlayerOnline>().isPlayer = true;
                newChar.transform.localPosition = Char2.transform.localPosition;

                newChar.transform.localScale = Char2.transform.localScale;

                if (!OneVsOne)
                {
                    newChar.GetComponent<PlayerOnline>().Setup(PlayerPrefs.GetString("Nickname"), true, false);
                }
                else
                {
                    newChar.GetComponent<PlayerOnline>().Setup("Player 1", true, true);
                }
                GameObject newEnemy = Instantiate(GameController.Instance.onlineCharPrefabs[enNumb], transform);

                newEnemy.transform.localPosition = Char1.transform.localPosition;
                newEnemy.transform.localScale = Char1.transform.localScale;

                newEnemy.GetComponent<PlayerOnline>().eulersMin = Char1.GetComponent<PlayerOnline>().eulersMin;
                newEnemy.GetComponent<PlayerOnline>().eulersMax = Char1.GetComponent<PlayerOnline>().eulersMax;

                if (!OneVsOne)
                {
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, false);
                }
                else
                {
                    newEnemy.GetComponent<PlayerOnline>().Setup(enNick, false, true);
                }
            }

            
        }
    }
}
