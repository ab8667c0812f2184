/*
 * Runs the match loop. While no game is running it spawns a decorative enemy every 2 to 3.9
 * seconds. During play it builds each wave's enemy list and spawns it one enemy at a time on one
 * of five start-to-end roads. The listeners registered in Start are the only entry points, and
 * each handler calls StopAllCoroutines before starting a new chain, so the background loop and a
 * wave's spawn chain are not left running together. Wave number, enemy count and boss index live
 * in static GameState, while the spawn cursor and maxTimer stay on this instance.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// The player arrays are indexed by GameState.currTank and ArrayBoss by currBoss. ArrayEnemy
    /// needs at least four entries and both position arrays need five, because the random indices
    /// reach 3 and 4.
    /// </summary>
    public GameObject[] ArrayPlayer, ArrayPlayerSkill, ArrayEnemy, ArrayBoss;
    GameObject[] ArraySpawnEnemy;
    public Transform[] EnemyStartPosition, EnemyEndPosition;
    /// <summary>
    /// currEnemy is the index of the next ArraySpawnEnemy entry to spawn. maxTimer is the exclusive
    /// cap, in tenths of a second, on the gap between spawns, and ResetData does not reset it.
    /// </summary>
    int currEnemy, maxTimer = 30;

    // Start is called before the first frame update
    void Start()
    {
        GameState.ResetData();
        // ResetData clears the pause flag, so it is set again here to keep the game paused until
        // ON_PLAY_GAME arrives.
        GameState.isPauseGame = true;
        SetDefaultValue();

        this.RegisterListener(EVENT_ID.ON_ENEMY_ESCAPE, (sender, param) =>
        {
            OnGameOver();
        });
        this.RegisterListener(EVENT_ID.ON_PLAYER_DEAD, (sender, param) =>
        {
            OnGameOver();
        });
        this.RegisterListener(EVENT_ID.ON_PLAYER_RESPAWN, (sender, param) =>
        {
            OnPlayerRespawn();
        });
      
        this.RegisterListener(EVENT_ID.ON_END_WAVE, (sender, param) =>
        {
            OnEndWave();
        });
        this.RegisterListener(EVENT_ID.ON_PLAY_GAME, (sender, param) =>
        {
            OnPlayGame();
        });
        this.RegisterListener(EVENT_ID.ON_STOP_GAME, (sender, param) =>
        {
            OnStopGame();
        });
        this.RegisterListener(EVENT_ID.ON_REPLAY_GAME, (sender, param) =>
        {
            OnReplayGame();
        });


        StartCoroutine(ShowTankBG(0.5f));
    }
    void SetDefaultValue()
    {
    }
    IEnumerator ShowTankBG(float timer)
    {
        yield return new WaitForSeconds(timer);
        // With int arguments, Random.Range excludes its maximum, so this picks road 0 to 4 and
        // enemy type 0 to 3.
        int _numRoad = Random.Range(0, 5);
        int _randEnemy = Random.Range(0, 4);
        GameObject enemy = SimplePool.Spawn(ArrayEnemy[_randEnemy], EnemyStartPosition[_numRoad].position, EnemyStartPosition[_numRoad].rotation);
        enemy.GetComponent<EnemyController>().TankMove(EnemyEndPosition[_numRoad]);
        ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SPAWN, enemy.transform);

        // For example, a draw of 27 gives 2.7 seconds. The coroutine restarts itself, so the loop
        // runs until StopAllCoroutines ends it.
        float _randTime = Random.Range(20, 40) / 10f;
        StartCoroutine(ShowTankBG(_randTime));
    }
    void OnPlayGame()
    {
        StopAllCoroutines();
        this.PostEvent(EVENT_ID.ON_CLEAR_TANK);
        ArrayPlayer[GameState.currTank].gameObject.SetActive(true);
        ArrayPlayer[GameState.currTank].transform.position = Vector3.zero;
        ArrayPlayerSkill[GameState.currTank].gameObject.SetActive(true);

        // ResetData sets currWave to 0, so the CalculateNewWave call below starts wave 1.
        GameState.ResetData();
        CalculateNewWave();
    }
    void OnReplayGame()
    {
        StopAllCoroutines();
        ArrayPlayer[GameState.currTank].transform.position = Vector3.zero;
        GameState.ResetData();
        CalculateNewWave();
    }
    void OnStopGame()
    {
        ArrayPlayer[GameState.currTank].gameObject.SetActive(false);
        ArrayPlayerSkill[GameState.currTank].gameObject.SetActive(false);
        StopAllCoroutines();
        StartCoroutine(ShowTankBG(0.5f));
    }
    void OnPlayerRespawn()
    {
        GameState.isPauseGame = false;
        // The current wave restarts from its first entry with the same ArraySpawnEnemy, and
        // currWave does not advance.
        currEnemy = 0;
        StopAllCoroutines();

        this.PostEvent(EVENT_ID.ON_NEW_WAVE);
        StartCoroutine(SpawnEnemy(3f));
    }
    void OnGameOver()
    {
        GameState.isPauseGame = true;
        StopAllCoroutines();

        StartCoroutine(ShowTankBG(0.5f));
    }
    void OnEndWave()
    {
        CalculateNewWave();
    }
    void CalculateNewWave()
    {
        StopAllCoroutines();

        GameState.currWave++;
        currEnemy = 0;

        // This is true on waves 6, 11, 16 and so on, the wave after each boss wave.
        if (GameState.currWave % 5 == 1 && GameState.currWave != 1)
        {
            StartCoroutine(HomeHandler.Instance.ChangeEnvi(0));
        }

        // Every fifth wave is a boss wave with one boss plus escorts: wave 5 gets 1 + 2 = 3
        // enemies and wave 20 gets 5 to 7. Waves 1 to 4 get wave + 1 enemies, and other waves get
        // wave + 1 to 3, so wave 7 gets 8 to 10.
        if (GameState.currWave % 5 == 0)
        {
            GameState.maxEnemy = 1;
            if (GameState.currWave == 5)
            {
                GameState.maxEnemy += 2;
            }
            else if (GameState.currWave == 10)
            {
                GameState.maxEnemy += Random.Range(2, 4);
            }
            else if (GameState.currWave == 15)
            {
                GameState.maxEnemy += Random.Range(3, 5);
            }
            else GameState.maxEnemy += Random.Range(4, 7);
        }
        else if (GameState.currWave < 6)
        {
            GameState.maxEnemy = GameState.currWave + 1;
        }
        else
        {
            GameState.maxEnemy = GameState.currWave + Random.Range(1, 4);
        }

        ArraySpawnEnemy = null;
        ArraySpawnEnemy = new GameObject[GameState.maxEnemy];
        // Waves 1 to 4 draw only from the first three enemy types. Later normal waves and all
        // escorts draw from four.
        if (GameState.currWave % 5 != 0)
        {
            if (GameState.currWave < 5)
            {
                for (int i = 0; i < GameState.maxEnemy; i++)
                {
                    int _rand = Random.Range(0, 3);
                    ArraySpawnEnemy[i] = ArrayEnemy[_rand];
                }
            }
            else
            {
                for (int i = 0; i < GameState.maxEnemy; i++)
                {
                    int _rand = Random.Range(0, 4);
                    ArraySpawnEnemy[i] = ArrayEnemy[_rand];
                }
            }
        }
        else
        {
            ArraySpawnEnemy[GameState.maxEnemy - 1] = ArrayBoss[GameState.currBoss];
            if (GameState.currWave == 5) ArraySpawnEnemy[GameState.maxEnemy - 1].GetComponent<BossController>().maxHP = 10;
            else if (GameState.currWave == 10) ArraySpawnEnemy[GameState.maxEnemy - 1].GetComponent<BossController>().maxHP = 14;
            else if (GameState.currWave == 15) ArraySpawnEnemy[GameState.maxEnemy - 1].GetComponent<BossController>().maxHP = 18;
            else if (GameState.currWave >= 20) ArraySpawnEnemy[GameState.maxEnemy - 1].GetComponent<BossController>().maxHP = 20;

            for (int i = 0; i < GameState.maxEnemy - 1; i++)
            {
                int _rand = Random.Range(0, 4);
                ArraySpawnEnemy[i] = ArrayEnemy[_rand];
            }
            // currBoss cycles from 0 to 3. After the fourth boss it wraps to 0 and maxTimer drops
            // by one, for example from 30 to 29, but never below 20.
            GameState.currBoss++;
            if (GameState.currBoss == 4)
            {
                GameState.currBoss = 0;
                if (maxTimer > 20) maxTimer--;
            }
        }
        this.PostEvent(EVENT_ID.ON_NEW_WAVE);
        StartCoroutine(SpawnEnemy(3f));

    }
    IEnumerator SpawnEnemy(float timer)
    {
        yield return new WaitForSeconds(timer);
        // Road 2 is the default. On boss waves only the boss, the last entry, keeps it, and each
        // escort redraws until it lands on another road.
        int _numRoad = 2;

        if (GameState.currWave % 5 == 0)
        {
            if (currEnemy != GameState.maxEnemy - 1)
            {
                while (_numRoad == 2)
                {
                    _numRoad = Random.Range(0, 5);
                }
            }
        }
        else _numRoad = Random.Range(0, 5);

        GameObject enemy = SimplePool.Spawn(ArraySpawnEnemy[currEnemy], EnemyStartPosition[_numRoad].position, EnemyStartPosition[_numRoad].rotation);
        ParticleController.Instance.ShowEffect(EFFECT_TYPE.TANK_SPAWN, enemy.transform);
        enemy.GetComponent<EnemyController>().TankMove(EnemyEndPosition[_numRoad]);

        currEnemy++;

        if (currEnemy != GameState.maxEnemy)
        {
            // With maxTimer at 30 the gap is 1.0 to 2.9 seconds, and at the floor of 20 it is 1.0
            // to 1.9. The chain stops once every entry has spawned.
            float _randTime = Random.Range(10, maxTimer) / 10f;
            StartCoroutine(SpawnEnemy(_randTime));
        }
    }
}
