/*
 * Holds the scene's HUD: HP and bullet bars, score and kill labels, the result screen and the
 * radar. It also runs two cooldowns, index 0 for adding HP and index 1 for switching guns. Update
 * counts each running cooldown down to zero and redraws its mask. The public methods are thin
 * wrappers over InitCD, BeginCD and ResetCD with a fixed index.
 */
using UnityEngine;

public class UISceneCommonView : MonoBehaviour
{
    public static UISceneCommonView m_UISceneCommonView;

    public UISprite hpBar;
    public UISprite bulletBar;
    public UILabel scoreLabel;
    public UILabel killedLabel;
    // 技能冷却遮罩（填充量随冷却减少）
    public UISprite addHPMask;
    public UISprite switchGunMask;
    // 结算界面
    public GameObject levelOverView;
    public GameObject winTitle;
    public GameObject loseTitle;
    public UILabel overScoreLabel;
    public RadarView radarView;

    // 0 加血，1 换枪
    private float[] cdTime = new float[2];
    private float[] cdLeft = new float[2];
    private int killedCount = 0;
    private int goalKillCount = 0;

    void Awake()
    {
        m_UISceneCommonView = this;
    }

    void Update()
    {
        for (int i = 0; i < 2; i++)
        {
            if (cdLeft[i] > 0)
            {
                // Mathf.Max keeps the remaining time from going below zero, so the mask ends fully
                // clear.
                cdLeft[i] = Mathf.Max(0, cdLeft[i] - Time.deltaTime);
                ShowCD(i);
            }
        }
    }

    public void AddHPSkill_Init(float cd)
    {
        InitCD(0, cd);
    }

    public bool AddHPSkill_BeginCD()
    {
        return BeginCD(0);
    }

    public void AddHPSkill_ResetCD()
    {
        ResetCD(0);
    }

    public void SwitchGunSkill_Init(float cd)
    {
        InitCD(1, cd);
    }

    public bool SwitchGunSkill_BeginCD()
    {
        return BeginCD(1);
    }

    public void SwitchGunSkill_ResetCD()
    {
        ResetCD(1);
    }

    void InitCD(int i, float cd)
    {
        cdTime[i] = cd;
        // Setting a new cooldown length also clears any running cooldown.
        ResetCD(i);
    }

    // 冷却完毕时开始冷却并返回 true，冷却中返回 false
    bool BeginCD(int i)
    {
        // A skill call during its cooldown returns false and leaves the timer as it is.
        if (cdLeft[i] > 0)
        {
            return false;
        }
        cdLeft[i] = cdTime[i];
        ShowCD(i);
        return true;
    }

    void ResetCD(int i)
    {
        cdLeft[i] = 0;
        ShowCD(i);
    }

    void ShowCD(int i)
    {
        UISprite mask = i == 0 ? addHPMask : switchGunMask;
        // The mask shows the share of time left: cdTime 10 and cdLeft 4 give 0.4. A cooldown
        // length of 0 gives 0, which also avoids dividing by zero.
        mask.fillAmount = cdTime[i] > 0 ? cdLeft[i] / cdTime[i] : 0;
    }

    public void BulletCount_Update(float fraction)
    {
        // Out-of-range fractions are clamped, so -0.2 shows 0 and 1.5 shows 1.
        bulletBar.fillAmount = Mathf.Clamp01(fraction);
    }

    public void HPBar_Update(float fraction)
    {
        hpBar.fillAmount = Mathf.Clamp01(fraction);
    }

    public void Score_Update(int score)
    {
        scoreLabel.text = score.ToString();
    }

    public void KilledCount_SetGoalKillCount(int goal)
    {
        goalKillCount = goal;
        killedCount = 0; // 新目标从 0 开始计
        // Shown as killed/goal, e.g. 0/20.
        killedLabel.text = killedCount + "/" + goalKillCount;
    }

    public void KilledCount_Update(int count)
    {
        killedCount = count;
        killedLabel.text = killedCount + "/" + goalKillCount;
    }

    // 显示胜利或失败结算界面和分数
    public void LevelOverView_Show(bool isWin, int score)
    {
        levelOverView.SetActive(true);
        winTitle.SetActive(isWin);
        loseTitle.SetActive(!isWin);
        overScoreLabel.text = score.ToString();
    }

    public void Radar_AddEnemy(Transform enemy)
    {
        // Adding an enemy the radar already tracks has no effect.
        radarView.AddEnemy(enemy);
    }

    public void Radar_RemoveEnemy(Transform enemy)
    {
        radarView.RemoveEnemy(enemy);
    }
}
