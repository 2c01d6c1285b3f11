/*
 * Runs the level: builds the regions for the chosen scene type, spawns monsters at random birth
 * points, counts kills and keeps the score. After the guide finishes, MoveNextRegion opens region
 * 0 without a walk, and later regions after MsManager walks the player there. OnReachTargetPoint
 * turns spawning back on. Each dying MsMonster calls CheckGameOver, which either opens the next
 * region or, once the last region's goal is met, shows the win view. MsManager's OnDie event ends
 * the game as a loss.
 */
using UnityEngine;

public class MsCreatMonster : MonoBehaviour {

    /// <summary>
    /// Set in Awake. MsManager and MsMonster reach the level through it.
    /// </summary>
    public static MsCreatMonster msCreatMonster;
    public MsMonster[] monsterPrefList;
    private int maxMonster = 5;
    /// <summary>
    /// Monsters alive right now. It rises on each spawn and falls in CheckGameOver, and it is not
    /// reset between regions, so leftovers still count against the next region's MaxNPCCount.
    /// </summary>
    private int currMonsterCount = 0;
    /// <summary>
    /// Stays -1 until the first MoveNextRegion. isSpawn is false until then, so CreatMonster never
    /// indexes allRegion with -1.
    /// </summary>
    private int currRegionIndex = -1;
    /// <summary>
    /// Only recomputed in UpdateScore, which runs on each kill, so the value shown at a loss is the
    /// one from the last kill.
    /// </summary>
    public int score = 0;
    private int killNum = 0;
    public float hpNum = 0;
    /// <summary>
    /// Reload count, raised by MsManager.Record. Each reload takes 500 off the score.
    /// </summary>
    public float recordNum = 0;
    /// <summary>
    /// Seconds played while the game is not over. Each second costs 10 points.
    /// </summary>
    public float gameTime = 0;

    [SerializeField]
    private Transform[] movePoints = null;      // 关卡点位置
    private bool isGameOver = false;            // 游戏结束
    public bool IsMoving { get; private set; }  // 角色是否正在跨关卡移动
    private bool isMoveAllPoint = false;        // 是否完成跨关卡移动（角色在全部关卡间移动）

    private const float spawnIntervalTime = 1f; // 刷新怪物时间间隔
    private float nextSpawnTime;                // 下一次刷新怪物时间（冷却时间）
    private bool isSpawn = false;               // 是否刷新怪物

    // 魔兽区域预刷新点
    [SerializeField]
    private Transform[] region1BornPoints = null;
    [SerializeField]
    private Transform[] region2BornPoints = null;
    [SerializeField]
    private Transform[] region3BornPoints = null;
    [SerializeField]
    private Transform[] region4BornPoints = null;
    [SerializeField]
    private Transform[] region5BornPoints = null;
    private int currRegionSpawnedCount = 0;     // 当前区域内已经刷出的怪物数量
    private MS_RegionEntity[] allRegion;        // 全部区域

    public enum SceneType { ms, ss }            // 关卡类型
    public SceneType sceneType = SceneType.ss;  // 默认关卡

    void Awake()
    {
        msCreatMonster = this;
        // ms gets three regions and ss gets five. Region 0 sits at this object's position and
        // region n at movePoints[n-1], so ss needs at least four movePoints and ms at least two.
        switch (sceneType)
        {
            case SceneType.ms:
                allRegion = new MS_RegionEntity[3];
                allRegion[0] = new MS_RegionEntity()
                {
                    NPCBornPoints = region1BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 10,
                    MaxNPCCount = 6,
                    RegionPos = transform.position
                };
                allRegion[1] = new MS_RegionEntity()
                {
                    NPCBornPoints = region2BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 20,
                    MaxNPCCount = 7,
                    RegionPos = movePoints[0].position
                };
                allRegion[2] = new MS_RegionEntity()
                {
                    NPCBornPoints = region3BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 50,
                    MaxNPCCount = 8,
                    RegionPos = movePoints[1].position
                };
                break;
            case SceneType.ss:
                allRegion = new MS_RegionEntity[5];
                allRegion[0] = new MS_RegionEntity()
                {
                    NPCBornPoints = region1BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 10,
                    MaxNPCCount = 5,
                    RegionPos = transform.position
                };
                allRegion[1] = new MS_RegionEntity()
                {
                    NPCBornPoints = region2BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 20,
                    MaxNPCCount = 6,
                    RegionPos = movePoints[0].position
                };
                allRegion[2] = new MS_RegionEntity()
                {
                    NPCBornPoints = region3BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 30,
                    MaxNPCCount = 7,
                    RegionPos = movePoints[1].position
                };
                allRegion[3] = new MS_RegionEntity()
                {
                    NPCBornPoints = region4BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 40,
                    MaxNPCCount = 8,
                    RegionPos = movePoints[2].position
                };
                allRegion[4] = new MS_RegionEntity()
                {
                    NPCBornPoints = region5BornPoints,
                    CurrKillCount = 0,
                    GoalKillCount = 50,
                    MaxNPCCount = 9,
                    RegionPos = movePoints[3].position
                };
                break;
        }
    }

    void Start()
    {
        // MsManager assigns msManager in its Awake, which runs before any Start.
        MsManager.msManager.OnDie += OnPlayerDie;
        // OnGuideComplete schedules the first MoveNextRegion, which is what starts any spawning.
        MS_GuideCtrl.Instance.StartGuide(OnGuideComplete);
    }

    // Update is called once per frame
    void Update ()
    {
        if (isGameOver) return;
        gameTime += Time.deltaTime;
        CreatMonster();
    }

    // 刷新怪物（所有怪物都应该出现在预设的出生点处）
    private void CreatMonster()
    {
        bool isTimeToSpawn = false;
        // isSpawn is tested first, so the region lookups are skipped while the index is still -1
        // or the player is walking.
        if (isSpawn &&
            currMonsterCount < allRegion[currRegionIndex].MaxNPCCount &&
            currRegionSpawnedCount < allRegion[currRegionIndex].GoalKillCount)
        {
            isTimeToSpawn = Time.time > nextSpawnTime;
        }

        if (isTimeToSpawn == false) return;

        int idx = UnityEngine.Random.Range(0, monsterPrefList.Length);
        // Birth points come only from the current region, so each region's array must be
        // non-empty.
        int posIdx = UnityEngine.Random.Range(0, allRegion[currRegionIndex].NPCBornPoints.Length);
        Instantiate(monsterPrefList[idx], allRegion[currRegionIndex].NPCBornPoints[posIdx].position, Quaternion.identity);
        currMonsterCount++;
        currRegionSpawnedCount++;
        nextSpawnTime = Time.time+spawnIntervalTime; // 冷却时间
    }

    public void CheckGameOver()
    {
        // Called once per dying monster. The index has already moved on during a walk, so kills
        // made while walking count toward the next region.
        currMonsterCount--;
        ++killNum;
        allRegion[currRegionIndex].CurrKillCount++;
        UISceneCommonView.m_UISceneCommonView.KilledCount_Update(allRegion[currRegionIndex].CurrKillCount);
        UpdateScore();
        // With isMoveAllPoint set, which happens on arriving at the last region, a met goal means
        // a win. Otherwise the next region opens.
        if (allRegion[currRegionIndex].CurrKillCount >= allRegion[currRegionIndex].GoalKillCount)
        {
            if (isMoveAllPoint)
            {
                isGameOver = true;
                UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(true, score);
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
        // Example: 12 kills, 2 reloads and 95.5 s give 12000 - 1000 - 955 = 10045. The cast
        // truncates, and the score goes negative with few kills, for example -100 after 10 s with
        // none.
        score = (int)(killNum * 1000 - recordNum * 500 - gameTime * 10);
        UISceneCommonView.m_UISceneCommonView.Score_Update(score);
    }

    // 移动到下一个关卡
    private void MoveNextRegion()
    {
        iTween iTw = GetComponent<iTween>();
        if (iTw != null)
        {
            // Removes any running iTween on this object and puts it back at its local origin
            // before the next region starts.
            Destroy(iTw);
            transform.localPosition = Vector3.zero;
        }
        currRegionIndex++;
        // The per-region spawn cap starts over. Kills are counted per region in CurrKillCount.
        currRegionSpawnedCount = 0;

        if (currRegionIndex >= allRegion.Length)
        {
            Debug.Log("完成全部移动");
            isMoveAllPoint = true;
        }
        else
        {
            // Spawning stays off until OnReachTargetPoint runs.
            isSpawn = false;
            IsMoving = true;
            // Region 0 is where the player already stands, so it shows the wave tip and arrives at
            // once.
            if (currRegionIndex == 0)
            {
                switch (sceneType)
                {
                    case SceneType.ms:
                        MS_TipView.Instance.Show("一大波魔兽来袭！");
                        break;
                    case SceneType.ss:
                        MS_TipView.Instance.Show("一大波丧尸来袭！");
                        break;
                }
                OnReachTargetPoint();
            }
            else
            {
                MS_TipView.Instance.Show("进入下一关！");
                // MsManager calls OnReachTargetPoint when its NavMeshAgent stops at the region
                // position.
                MsManager.msManager.MoveTo(allRegion[currRegionIndex].RegionPos, OnReachTargetPoint);
            }
        }
    }

    private void OnReachTargetPoint()
    {
        IsMoving = false;
        isSpawn = true;
           
        // 如果已经是最后一个区域了，表明区域间跨关游走已结束
        if (currRegionIndex >= allRegion.Length - 1)
        {
            Debug.Log("完成全部移动");
            isMoveAllPoint = true;
        }
        // Tells the UI the kill goal of the region just entered.
        UISceneCommonView.m_UISceneCommonView.KilledCount_SetGoalKillCount(allRegion[currRegionIndex].GoalKillCount);
    }

    private void OnPlayerDie()
    {
        // Guards against a second death event after a win or loss has been shown.
        if (isGameOver) return;
        isGameOver = true;
        UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(false, score);
    }

    void OnGuideComplete()
    {
        // Waits 3.5 s after the guide before the first region opens.
        Invoke("MoveNextRegion", 3.5f);
    }
}
