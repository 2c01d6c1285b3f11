/*
 * Runs the level loop for the space and fish scenes. Start runs the guide; OnGuideComplete then
 * builds three levels and calls StartNextLevel after 3.5 s, which raises OnChangeLevel, resets the
 * kill count and enables spawning. Update advances GameTime and spawns NPCs up to the level's
 * MaxNPCCount, each one registering OnNPCDie. Reaching the kill goal sets isGameOver and either
 * shows the final view or runs a scene-specific transition that clears npcList before the next
 * level. PlayerCtrl reads the visible-NPC queries, GameTime and the shared isGameOver flag.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class TkswzSceneCtrl : MonoBehaviour
{
    public static TkswzSceneCtrl Instance;
    public Scene_TYPE scene_type;
    #region Inspector

    /// <summary>
    /// Also true between levels, which pauses GameTime, spawning and player attacks until
    /// StartNextLevel clears it.
    /// </summary>
    [HideInInspector]
    public bool isGameOver = false;

    /// <summary>
    /// 怪物NPC预制体
    /// </summary>
    [SerializeField]
    private GameObject[] npcPrefabs;

    /// <summary>
    /// 怪物出生点集合
    /// </summary>
    [SerializeField]
    private Transform[] bronpos;

    //怪物生成间隔时间
    private Vector2 spawnIntervalTime = new Vector2(0, 3);
    private float nextSpawnTime = 0;
    private bool isSpawn;

    /// <summary>
    ///当前的分数
    /// </summary>
    private int currScore = 0;
    public int Score
    {
        get
        {
            return currScore;
        }
        private set
        {
            currScore = value;
        }
    }

    /// <summary>
    /// 杀死NPC特效
    /// </summary>
    [SerializeField]
    private GameObject effect_die;

    /// <summary>
    /// Advances only while not game over; PlayerCtrl's fish HP drain is based on it.
    /// </summary>
    public float GameTime { get; private set; }
    #endregion

    /// <summary>
    /// 每关最大敌机数量
    /// </summary>
    private int maxNPCCount = 10;

    /// <summary>
    /// 当前空间的敌机列表
    /// </summary>
    private List<Transform> npcList = new List<Transform>();
    /// <summary>
    /// 当前击杀的数量
    /// </summary>
    private int currKillCount = 0;
    /// <summary>
    /// 目标击杀数量
    /// </summary>
    private const int goalKillCount = 2;

    /// <summary>
    /// Stays -1 until the first StartNextLevel, and spawning stays off until then.
    /// </summary>
    private int currLevelIndex = -1;
    private TK_LevelEntity[] levels;

    /// <summary>
    /// 过关时候的动画曲线
    /// </summary>
    public AnimationCurve UIAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1f, 1f, 1, 0));

    [SerializeField]
    private Material[] skyboxMaterials;
    [SerializeField]
    private Texture[] skyboxTextures;
    [SerializeField]
    private Camera nguiCamer;
    public GameObject BlackHoldePrefab;

    /// <summary>
    /// Raised with the new index before the level's spawning begins.
    /// </summary>
    public event Action<int> OnChangeLevel;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // The goal shows 0 until StartNextLevel sets the first level's goal.
        UISceneCommonView.m_UISceneCommonView.KilledCount_SetGoalKillCount(0);
        MS_GuideCtrl.Instance.StartGuide(OnGuideComplete);
        GameTime = 0;
        Score = 0;
    }

    private void Update()
    {
        if (isGameOver)
        {
            return;
        }
        GameTime += Time.deltaTime;

        //检测创建敌机
        SpawnNpc();
    }

    private void OnDestroy()
    {
        // Drops subscribers such as PlayerCtrl's handler when the scene controller is destroyed.
        OnChangeLevel = null;
    }

    /// <summary>
    /// 新手指导结束后开始游戏
    /// </summary>
    void OnGuideComplete()
    {
        // Both scenes get three levels; the fish levels keep MaxNPCCount at 12 while the goals
        // rise.
        switch (scene_type)
        {
            case Scene_TYPE.space:
                levels = new TK_LevelEntity[3];
                levels[0] = new TK_LevelEntity() { GoalKillCount = 10, MaxNPCCount = 10 };
                levels[1] = new TK_LevelEntity() { GoalKillCount = 20, MaxNPCCount = 12 };
                levels[2] = new TK_LevelEntity() { GoalKillCount = 30, MaxNPCCount = 14 };
                break;
            case Scene_TYPE.fish:
                levels = new TK_LevelEntity[3];
                levels[0] = new TK_LevelEntity() { GoalKillCount = 10, MaxNPCCount = 12 };
                levels[1] = new TK_LevelEntity() { GoalKillCount = 30, MaxNPCCount = 12 };
                levels[2] = new TK_LevelEntity() { GoalKillCount = 40, MaxNPCCount = 12 };
                break;
        }
        // Called by method name, so renaming StartNextLevel breaks this call silently.
        Invoke("StartNextLevel", 3.5f);
    }

    void StartNextLevel()
    {
        // Clears the flag set when the previous level's goal was reached.
        isGameOver = false;
        currLevelIndex++;

        // No level starts once the index passes the last level.
        if (currLevelIndex >= levels.Length)
        {
            //游戏结束
            return;
        }
        if (OnChangeLevel != null)
        {
            OnChangeLevel(currLevelIndex);
        }
        switch (scene_type)
        {
            case Scene_TYPE.space:
                MS_TipView.Instance.Show("一大波敌机来袭！");
                break;
            case Scene_TYPE.fish:
                // The fish scene announces only its first level.
                if (currLevelIndex == 0)
                {
                    MS_TipView.Instance.Show("一大波鱼儿游过来了~");
                }
                break;
        }
        currKillCount = 0;
        //切换新的关卡目标
        UISceneCommonView.m_UISceneCommonView.KilledCount_SetGoalKillCount(levels[currLevelIndex].GoalKillCount);
        isSpawn = true;
    }

    /// <summary>
    /// 刷新npc
    /// </summary>
    private void SpawnNpc()
    {
        //不满足条件则不刷新
        if (!isSpawn || npcList.Count >= levels[currLevelIndex].MaxNPCCount || Time.time < nextSpawnTime)
        {
            return;
        }
        //获取下次生成目标的时间
        var interval = UnityEngine.Random.Range(spawnIntervalTime.x, spawnIntervalTime.y);
        nextSpawnTime = Time.time + interval;

        int index = UnityEngine.Random.Range(0, npcPrefabs.Length);
        GameObject npcPrefab = npcPrefabs[index];

        //随机出生点生成
        index = UnityEngine.Random.Range(0, bronpos.Length);
        Vector3 pos = bronpos[index].position;
        GameObject newNPC = Instantiate(npcPrefab, pos, Quaternion.identity);
        npcList.Add(newNPC.transform);

        //监听每个NPC的死亡事件
        newNPC.GetComponent<NpcCtrl>().OnDie += OnNPCDie;
        //刷新怪物后，增加雷达的目标
        UISceneCommonView.m_UISceneCommonView.Radar_AddEnemy(newNPC.transform);
    }

    /// <summary>
    /// NPC死亡
    /// </summary>
    /// <param name="npcCtrl"></param>
    private void OnNPCDie(NpcCtrl npcCtrl)
    {
        npcList.Remove(npcCtrl.transform);
        //增加击杀数量
        currKillCount++;
        UISceneCommonView.m_UISceneCommonView.Radar_RemoveEnemy(npcCtrl.transform);
        //增加分数
        Score += npcCtrl.MaxHP;

        //更新击杀UI个数
        UISceneCommonView.m_UISceneCommonView.KilledCount_Update(currKillCount);
        //达到目标击杀数量
        if (currKillCount >= levels[currLevelIndex].GoalKillCount)
        {
            // Kills after the goal still count, but only the first one at or past the goal starts
            // the level end.
            if (!isGameOver)
            {
                isGameOver = true;
                //过关了
                if (currLevelIndex >= levels.Length - 1)
                {
                    UISceneCommonView.m_UISceneCommonView.LevelOverView_Show(true, Score);
                }
                else
                {
                    MS_TipView.Instance.Show("进入下一关！");

                    //加载下一关
                    isSpawn = false;

                    switch (scene_type)
                    {
                        case Scene_TYPE.fish:
                            StartCoroutine(StartTransition_Fish(() => {
                                // The next level starts 5 s after the transition finishes.
                                Invoke("StartNextLevel", 5);
                            }));
                            break;
                        case Scene_TYPE.space:
                            StartCoroutine(StartTransition_Space(() => {
                                Invoke("StartNextLevel", 5);
                            }));
                            break;
                    }
                }
            }
        }

        // The space scene updates the score at once; the fish scene waits for the gold popup's
        // callback.
        switch (scene_type)
        {
            case Scene_TYPE.space:
                UISceneCommonView.m_UISceneCommonView.Score_Update(Score);
                break;
            case Scene_TYPE.fish:
                AudioPlayController.audioManager.PlayAudio(19);
                UITipView.Instace.ShowGetGold(npcCtrl.transform.position, npcCtrl.MaxHP, () => { UISceneCommonView.m_UISceneCommonView.Score_Update(Score); }); 
                break;
        }
    }
    /// <summary>
    /// 敌机消失后，屏幕震动且变成太空背景
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator StartTransition_Space(System.Action onComplete)
    {
        yield return new WaitForSeconds(1);
        Transform arCameraTrans = GameObject.Find("ARCamera").transform;
        GyroController gyroController = arCameraTrans.GetComponent<GyroController>();
        // Turns off gyro control so the tween alone moves the camera during the transition.
        gyroController.enabled = false;//屏蔽陀螺仪控制

        // The black hole is placed 300 units in front of the main camera and textured for the
        // current level index.
        GameObject blackHole = Instantiate(BlackHoldePrefab, Camera.main.transform.position + Camera.main.transform.forward.normalized * 300, arCameraTrans.rotation);
        blackHole.transform.Find("c").GetComponent<MeshRenderer>().material.mainTexture = skyboxTextures[currLevelIndex];

        //播放开始过场动画的声音
        AudioPlayController.audioManager.PlayAudio(23);

        
        //让所有怪物移动到黑洞处，隐藏掉
        int reachCount = 0;
        // The count is captured before the loop; each arrival callback removes its NPC from
        // npcList and increments reachCount, and the loop below waits until every captured NPC has
        // arrived.
        int npcCount = npcList.Count;
        for (int i = 0; i < npcCount; i++)
        {
            NpcCtrl npcCtrl = npcList[i].GetComponent<NpcCtrl>();
            npcCtrl.MoveToPoint(blackHole.transform.position + blackHole.transform.forward.normalized * 50, () => {
                reachCount++;
                UISceneCommonView.m_UISceneCommonView.Radar_RemoveEnemy(npcCtrl.transform);
                npcList.Remove(npcCtrl.transform);
                Destroy(npcCtrl.gameObject);
            }, 100);
        }
        while (reachCount < npcCount)
        {
            yield return null;
        }

        //判断是否已经显示天空背景图
        bool isShowSky = false;
        //摄像机向后移动的时候开启摄像机运动模糊
        CameraMotionBlur cameraMotionBlur = Camera.main.GetComponent<CameraMotionBlur>();
        cameraMotionBlur.enabled = true;

        // Tweens the camera's local z from 0 to 350 over 5 s, switching once to the level's skybox
        // when z reaches 330.
        DOTween.To(x =>
        {
            Camera.main.transform.localPosition = new Vector3(0, 0, x);
            if (!isShowSky && x >= 330)
            {
                isShowSky = true;
                Skybox skybox = Camera.main.GetComponent<Skybox>();
                Camera.main.clearFlags = CameraClearFlags.Skybox;
                skybox.material = skyboxMaterials[currLevelIndex];
                skybox.enabled = true;
            }
        }, 0, 350, 5).SetEase(UIAnimationCurve).OnComplete(() =>
        {
            // Restores the camera, the AR camera pose and gyro control before handing over to
            // onComplete.
            cameraMotionBlur.enabled = false;
            Destroy(blackHole);
        //把现实背景的摄像机重置
        Camera.main.transform.localPosition = Vector3.zero;

            arCameraTrans.position = Vector3.zero;
            arCameraTrans.localEulerAngles = Vector3.zero;

            gyroController.enabled = true;

            if(onComplete != null)
            {
                onComplete();
            }
        });
    }

    /// <summary>
    /// 捕鱼进入下一关
    /// </summary>
    /// <param name="onComplete"></param>
    /// <returns></returns>
    System.Collections.IEnumerator StartTransition_Fish(System.Action onComplete)
    {
        // Destroy takes effect at the end of the frame, so the entries stay readable during the
        // loop. Visible NPCs dash away and are destroyed after 2 s, while off-screen ones are
        // destroyed at once, and the list is emptied for the next level.
        for (int i = 0; i < npcList.Count; i++)
        {
            if (IsInCamera(Camera.main, npcList[i].position))
            {
                npcList[i].GetComponent<NpcCtrl>().MoveWithFastSpeed();
                Destroy(npcList[i].gameObject, 2);
                UISceneCommonView.m_UISceneCommonView.Radar_RemoveEnemy(npcList[i]);
            }
            else
            {
                Destroy(npcList[i].gameObject);
                UISceneCommonView.m_UISceneCommonView.Radar_RemoveEnemy(npcList[i]);
            }
        }
        npcList.Clear();
        // 4 s here plus the caller's 5 s Invoke gives 9 s between the goal and the next fish
        // level.
        yield return new WaitForSeconds(4);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// 获取在摄像机内的npc
    /// </summary>
    /// <returns></returns>
    public Transform GetNpcInCamera()
    {
        //获取一个在视野内的怪物
        for (int i = 0; i < npcList.Count; i++)
        {
            // Returns the first visible NPC in spawn order, or null when none is visible.
            if (IsInCamera(Camera.main, npcList[i].position))
            {
                return npcList[i].transform;
            }
        }
        return null;
    }

    List<Transform> m_TransLst = new List<Transform>();
    /// <summary>
    /// 获取多个怪物
    /// </summary>
    /// <returns></returns>
    public Transform[] GetNpcsInCamera()
    {
        // The buffer is reused between calls, while ToArray hands callers a separate array.
        m_TransLst.Clear();
        for (int i = 0; i < npcList.Count; i++)
        {
            if (IsInCamera(Camera.main, npcList[i].position))
            {
                m_TransLst.Add(npcList[i].transform);
            }
        }
        if (m_TransLst.Count == 0)
        {
            return null;
        }
        return m_TransLst.ToArray();
    }
    /// <summary>
    /// 指定点是否在相机内 UI
    /// </summary>
    /// <param name="camera"></param>
    /// <param name="worldPos"></param>
    /// <returns></returns>
    bool IsInCamera(Camera camera, Vector3 worldPos)
    {
        // The viewport test alone also passes for points behind the camera, so the angle check
        // rejects any point more than 90° off the forward direction.
        Vector3 direction = worldPos - camera.transform.position;
        Vector3 posInCameraView = camera.WorldToViewportPoint(worldPos);

        //x右y上
        //点是否在相机前方
        //点是否在相机范围内
        if (posInCameraView.x > 0 && posInCameraView.x < 1 && posInCameraView.y > 0 && posInCameraView.y < 1)
        {
            //点是否在相机背面
            if (Vector3.Angle(direction, camera.transform.forward) > 90)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 移除所有npc
    /// </summary>
    private void DestroyAllNpc()
    {
        for (int i = 0; i < npcList.Count; i++)
        {
            // Entries whose objects are already destroyed compare equal to null and are skipped.
            if (npcList[i] == null)
            {
                continue;
            }
            Destroy(npcList[i].gameObject);
            UISceneCommonView.m_UISceneCommonView.Radar_RemoveEnemy(npcList[i]);
        }
        npcList.Clear();
    }


}
