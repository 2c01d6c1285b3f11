/*
 * Runs the level as four regions in order. Awake fills a region table, and after the guide and a
 * 3.5 s delay MoveNextRegion enters region 0 in place. Each region spawns monsters at its born
 * points, one per second, under a cap on living monsters and total spawns. Every death calls
 * CheckGameOver, and reaching the region's kill goal moves the player on. Reaching the goal of the
 * last region wins; an OnDie from the player loses. Score is recomputed on each kill.
 */
using System;
using UnityEngine;


public class SYLANIX_SceneCtrl : MonoBehaviour
{
    public static SYLANIX_SceneCtrl Instance;

    public int Score { get; private set; }
    public bool IsMoving { get; private set; }
    public float GameTime { get; private set; }

    public int recordNum;
    public int reHPNum;

    [SerializeField]
    private GameObject[] monsterPrefList;

    private int maxMonster = 5;
    private int currMonsterCount;
    private int killNum;

    [SerializeField]
    private Transform[] movePoints;

    private bool isGameOver;

    private bool isMoveAllPoint;

    private int currRegionIndex;

    private const float spawnIntervalTime = 1f;
    private float nextSpawnTime;

    private bool isSpawn;

    private MS_RegionEntity[] allRegion;

    [SerializeField]
    private Transform[] region1BornPoints;

    [SerializeField]
    private Transform[] region2BornPoints;

    [SerializeField]
    private Transform[] region3BornPoints;

    [SerializeField]
    private Transform[] region4BornPoints;

    private int currRegionSpawnedCount;

    private void Awake()
    {
        Instance = this;

        allRegion = new MS_RegionEntity[4];
        // Kill goals are 5, 7, 9 and 11, with 5, 6, 7 and 7 monsters alive at most. Region 0 lies
        // at this controller's position; the others need three movePoints.
        allRegion[0] = new MS_RegionEntity() { NPCBornPoints = region1BornPoints, CurrKillCount = 0, GoalKillCount = 5, MaxNPCCount = 5, RegionPos = transform.position };
        allRegion[1] = new MS_RegionEntity() { NPCBornPoints = region2BornPoints, CurrKillCount = 0, GoalKillCount = 7, MaxNPCCount = 6, RegionPos = movePoints[0].position };
        allRegion[2] = new MS_RegionEntity() { NPCBornPoints = region3BornPoints, CurrKillCount = 0, GoalKillCount = 9, MaxNPCCount = 7, RegionPos = movePoints[1].position };
        allRegion[3] = new MS_RegionEntity() { NPCBornPoints = region4BornPoints, CurrKillCount = 0, GoalKillCount = 11, MaxNPCCount = 7, RegionPos = movePoints[2].position };

        // -1 means no region yet. Spawning stays off until the first OnReachTargetPoint, so the
        // index is never read as -1.
        currRegionIndex = -1;
    }

    void Start()
    {
        SYLANIX_PlayerCtrl.Instance.OnDie += OnPlayerDie;
        MS_GuideCtrl.Instance.StartGuide(OnGuideComplete);
    }

    private void Update()
    {
        if (isGameOver)
        {
            return;
        }

        // The game clock stops at game over and so stops lowering the score.
        GameTime += Time.deltaTime;

        CreatMonster();
    }

    void CreatMonster()
    {
        //出生间隔
        if (isSpawn && currMonsterCount < allRegion[currRegionIndex].MaxNPCCount && currRegionSpawnedCount < allRegion[currRegionIndex].GoalKillCount && Time.time > nextSpawnTime)
        {
            int prefabIndex = UnityEngine.Random.Range(0, monsterPrefList.Length);
            int pointIndex = UnityEngine.Random.Range(0, allRegion[currRegionIndex].NPCBornPoints.Length);

            GameObject.Instantiate(monsterPrefList[prefabIndex], allRegion[currRegionIndex].NPCBornPoints[pointIndex].position, Quaternion.identity);
            currMonsterCount++;
            currRegionSpawnedCount++;

            nextSpawnTime = Time.time + spawnIntervalTime;
        }
    }

    public void CheckGameOver()
    {
        currMonsterCount--;
        killNum++;
        // Kills count toward the current region, so the index must be valid whenever an NPC dies.
        allRegion[currRegionIndex].CurrKillCount++;

        //更新UI击杀数量显示
        UISceneCommonView.m_UISceneCommonView.KilledCount_Update(allRegion[currRegionIndex].CurrKillCount);

        UpdateScore();

        // Goals match spawn totals, so a region ends when every monster it spawned is dead.
        if (allRegion[currRegionIndex].CurrKillCount >= allRegion[currRegionIndex].GoalKillCount)
        {
            
            if (isMoveAllPoint) //移动完所有的点
            {
                // isMoveAllPoint was set on arriving at the last region, so its goal wins the
                // game.
                isGameOver = true;

                UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(true, Score);

                print("winner");
            }
            else
            {
                MoveNextRegion();
            }
        }
    }

    public void UpdateScore()
    {
        // For example, 5 kills, 1 reload and 60 s give 5000 − 500 − 600 = 3900. The score can go
        // negative.
        Score = (int)(killNum * 1000 - recordNum * 500 - GameTime * 10);
        UISceneCommonView.m_UISceneCommonView.Score_Update(Score);
    }

    void MoveNextRegion()
    {
        //移除移动添加的组件
        iTween com_itween = GetComponent<iTween>();
        // Removes any iTween component on this object and puts it back at local zero before the
        // next region.
        if(com_itween != null)
        {
            Destroy(com_itween);
            this.transform.localPosition = Vector3.zero;
        }


        currRegionIndex++;
        // The spawn count is per region, while the live count carries over.
        currRegionSpawnedCount = 0;
        if (currRegionIndex >= allRegion.Length)
        {
            Debug.Log("完成全部移动");
            isMoveAllPoint = true;
            return;
        }

        // Spawning pauses and IsMoving turns off the camera-shake hit effect while the player
        // travels.
        isSpawn = false;
        IsMoving = true;

        if (currRegionIndex == 0)
        {
            MS_TipView.Instance.Show("一大波恐龙冲过来了！");
            // Region 0 needs no travel, so arrival is handled at once.
            OnReachTargetPoint();
        }
        else
        {
            MS_TipView.Instance.Show("进入下一关！");

            SYLANIX_PlayerCtrl.Instance.MoveTo(allRegion[currRegionIndex].RegionPos, OnReachTargetPoint);
        }
    }

    void OnReachTargetPoint()
    {
        IsMoving = false;
        isSpawn = true;

        // Arriving at the last region marks the run as complete, so its goal ends the game rather
        // than calling MoveNextRegion again.
        if (currRegionIndex >= allRegion.Length - 1)
        {
            Debug.Log("完成全部移动");
            isMoveAllPoint = true;
        }

        UISceneCommonView.m_UISceneCommonView.KilledCount_SetGoalKillCount(allRegion[currRegionIndex].GoalKillCount);
    }

    private void OnPlayerDie()
    {
        // Stops a death after a win, or a repeated OnDie, from showing the end screen again.
        if (isGameOver)
        {
            return;
        }

        isGameOver = true;

        UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(false, Score);
    }

    private void OnGuideComplete()
    {
        // Called by name after a 3.5 s delay, so the method's name must not change.
        Invoke("MoveNextRegion", 3.5f);
    }
}
