/*
 * Moves the player along points to the next station. Setting isMoving1 starts a move; on arrival
 * _Length grows, and stations 1 to 3 each call a different PlayerController method to spawn
 * enemies.
 */
using UnityEngine;

//玩家换点移动
public class SniperMove : MonoBehaviour
{
    public static SniperMove Instance;
    //各个站点
    public Transform[] points;
    public float speed = 4f;
    //开始移动
    public bool isMoving1 = false;
    //移动中
    public bool isMoving = false;
    //已到达的站点数
    public int _Length = 0;

    void Awake ()
    {
        Instance = this;
    }

    void Update ()
    {
        if (isMoving1)
        {
            isMoving1 = false;
            // A move starts only while stations remain, so no move begins after the last station.
            isMoving = _Length < points.Length;
        }
        if (!isMoving)
            return;
        transform.position = Vector3.MoveTowards(transform.position, points[_Length].position, speed * Time.deltaTime);
        // MoveTowards returns the exact target once in reach, so this equality ends the move.
        if (transform.position != points[_Length].position)
            return;
        isMoving = false;
        _Length++;
        //到站，刷新敌人
        if (_Length == 1)
            PlayerController.m_PlayerController.SetMonster1();
        else if (_Length == 2)
            PlayerController.m_PlayerController.SetMonster();
        else if (_Length == 3)
            PlayerController.m_PlayerController.SetMonster3();
    }
}
