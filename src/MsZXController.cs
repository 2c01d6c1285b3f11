/*
 * Keeps one crosshair per gun: ChangeGun shows only the one at index and remembers it, and
 * PlayAnim restarts that crosshair's UITweener from its start. An index outside the list hides
 * every crosshair.
 */
using UnityEngine;

public class MsZXController : MonoBehaviour
{
    public static MsZXController zxController;

    // 每把枪的准星，带一个射击动画（UITweener）
    public GameObject[] zxList;
    private int currIndex = 0;

    void Awake()
    {
        zxController = this;
    }

    // 播放当前准星的射击动画
    public void PlayAnim()
    {
        UITweener tw = zxList[currIndex].GetComponent<UITweener>();
        tw.ResetToBeginning();
        tw.enabled = true;
    }

    // 只显示该枪的准星
    public void ChangeGun(int index)
    {
        currIndex = index;
        for (int i = 0; i < zxList.Length; i++)
        {
            zxList[i].SetActive(i == index);
        }
    }
}
