/*
 * Builds a level when it is instantiated. It places the saved character at charPos, an enemy at
 * each filled enemyPos slot, and optionally applies a ground shape and background sprite. Because
 * this runs in Awake, inside Instantiate, GameController.SpawnLevel can read this component's
 * values right after spawning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public class LevelInfo : MonoBehaviour
{
    [Header("Used Prefabs")]
    public GameObject enemyPrefab;
    public GameObject charPrefab;
    public SpriteShape sp;
    public Sprite bgSprite;
    [Header("Components")]
    public List<Transform> enemyPos;
    public Transform charPos;
    public List<SpriteShapeController> grounds;
    public List<SpriteRenderer> backgrounds;
    [Header("Parameters")]
    public int ammo;
    public int ammoGold;

    [Header("Bugs Fixes")]
    public bool oldCharPos = false;

    public bool customEnScale = false;

    private void Awake()
    {
        // The character is chosen by the saved index and becomes a child of the level.
        GameObject newChar = Instantiate(GameController.Instance.charPrefabs[PlayerPrefs.GetInt("Character")], transform);

        // A negative x scale on the marker mirrors the character.
        if (charPos.localScale.x < 0)
        {
            newChar.transform.localScale = new Vector3(-newChar.transform.localScale.x, newChar.transform.localScale.y, newChar.transform.localScale.z);
        }

        if (oldCharPos)
        {
            // Moves the marker itself up by 0.23 local units before its position is copied.
            charPos.transform.localPosition = new Vector3(charPos.transform.localPosition.x, charPos.transform.localPosition.y + .23f, charPos.transform.localPosition.z);
        }

        newChar.transform.localPosition = charPos.transform.localPosition;

        foreach (Transform enePos in enemyPos)
        {
            // Null slots are skipped, the same way SpawnLevel leaves them out of the enemy count.
            if(enePos != null)
            {
                GameObject newEnemy = Instantiate(enemyPrefab, transform);

                // With customEnScale the marker's scale is copied as it is; otherwise a negative x
                // on the marker mirrors the enemy.
                if (customEnScale)
                {
                    newEnemy.transform.localScale = enePos.localScale;
                }
                else if(enePos.localScale.x < 0)
                {
                    newEnemy.transform.localScale = new Vector3(-newEnemy.transform.localScale.x, newEnemy.transform.localScale.y, newEnemy.transform.localScale.z);
                }

                newEnemy.transform.localPosition = enePos.localPosition;

                // Called after the enemy's position is set.
                newEnemy.GetComponent<Enemy>().SetHingJoints();
            }
        }

        // With no shape set, every ground keeps its own shape.
        if(sp != null)
        {
            foreach (SpriteShapeController spc in grounds)
            {
                spc.spriteShape = sp;
            }
        }

        foreach (SpriteRenderer spr in backgrounds)
        {
            // With no sprite set, every background keeps its own sprite.
            if(bgSprite != null)
            {
                spr.sprite = bgSprite;
            }
        }
       

    }

    
}
