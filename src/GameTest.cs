/*
 * Runs a level test loop: it spawns entries of Levels in turn, counts their filled enemy slots,
 * and moves on 3 seconds after every enemy is gone. The restart and previous-level methods first
 * lower Level, because nextLevel always adds one and wraps the index at both ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTest : MonoBehaviour
{
    public static GameTest Instance;
    public GameObject[] Levels;
    private int Level;
    private bool gameStarted = false;
    public int enemysAlive = 0;
    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;

        Instance = this;

        SpawnLevel();
    }

    private void FixedUpdate()
    {
        // The check runs once per clear because gameStarted is cleared before the coroutine
        // starts.
        if (gameStarted && enemysAlive <= 0)
        {
            gameStarted = false;
            StartCoroutine(nextLevel(true));
        }
    }


    public void RestartLevel()
    {
        // Lowering by one cancels nextLevel's increment, so the same level respawns.
        Level--;
        gameStarted = false;
        StartCoroutine(nextLevel(false));
    }

    public void NextLevel()
    {
        gameStarted = false;
        StartCoroutine(nextLevel(false));
    }

    public void PrevLevel()
    {
        // Lowering by two gives the previous level after the increment; from level 0 it becomes
        // -1, which wraps to the last level.
        Level -= 2;
        gameStarted = false;
        StartCoroutine(nextLevel(false));
    }

    private void SpawnLevel()
    {
        GameObject[] bullets = GameObject.FindGameObjectsWithTag("Ammo");
        for (int i = bullets.Length - 1; i >= 0; i--)
        {
            Destroy(bullets[i]);
        }

        GameObject newLevel = Instantiate(Levels[Level]);

        enemysAlive = newLevel.GetComponent<LevelInfo>().enemyPos.FindAll(pos => pos != null).Count;

        gameStarted = true;
    }

    IEnumerator nextLevel(bool delay)
    {
        if (delay)
        {
            yield return new WaitForSeconds(3);
        }

        Destroy(GameObject.FindGameObjectWithTag("Level"));
        // Waiting one frame lets the old level's destruction take effect before the next level
        // spawns.
        yield return new WaitForEndOfFrame();
        Level++;
        if (Level == Levels.Length)
        {
            Level = 0;
        }

        if(Level < 0)
        {
            Level = Levels.Length - 1;
        }

        SpawnLevel();
    }
}
