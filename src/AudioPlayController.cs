/*
 * Static audioManager points to the last instance to wake; PlayAudio treats id as an index into
 * audioList.
 */
using UnityEngine;

public class AudioPlayController : MonoBehaviour
{
    public static AudioPlayController audioManager;

    public AudioSource myAudio;
    // 全部音效，按编号播放
    public AudioClip[] audioList;

    void Awake()
    {
        audioManager = this;
    }

    // 播放一次音效，不打断 myAudio 上正在循环的声音
    public void PlayAudio(int id)
    {
        myAudio.PlayOneShot(audioList[id]);
    }
}
