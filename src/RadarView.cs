/*
 * Draws radar dots for the tracked enemies. Each frame it drops destroyed enemies and adds or
 * removes dots to match the enemy count. It then places dot i for enemy i relative to the main
 * camera, rotated by the camera's yaw so that straight ahead points up.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadarView : MonoBehaviour
{
    // 敌人点
    public GameObject dotPrefab;
    // 探测距离（米）
    public float range = 30f;
    // 雷达界面半径
    public float radius = 100f;

    private List<Transform> enemies = new List<Transform>();
    public List<Transform> dots = new List<Transform>();

    public void AddEnemy(Transform enemy)
    {
        if (!enemies.Contains(enemy))
        {
            enemies.Add(enemy);
        }
    }

    public void RemoveEnemy(Transform enemy)
    {
        enemies.Remove(enemy);
    }

    void Update()
    {
        // 已销毁的敌人不再显示
        enemies.RemoveAll(e => e == null);
        while (dots.Count < enemies.Count)
        {
            // Dots are created as children of the radar, so localPosition below is in radar space.
            dots.Add(Instantiate(dotPrefab, transform).transform);
        }
        while (dots.Count > enemies.Count)
        {
            Destroy(dots[dots.Count - 1].gameObject);
            dots.RemoveAt(dots.Count - 1);
        }
        Transform center = Camera.main.transform;
        // Only yaw is undone; camera pitch and roll do not move the dots.
        Quaternion toLocal = Quaternion.Euler(0, -center.eulerAngles.y, 0);
        for (int i = 0; i < enemies.Count; i++)
        {
            // 以玩家朝向为上方，按距离缩放到雷达上
            Vector3 d = toLocal * (enemies[i].position - center.position);
            // The scale is radius/range: with range 30 and radius 100, an enemy 15 m ahead lands
            // at (0,50); one 45 m ahead gives 150, which the next line clamps to the rim at 100.
            Vector3 p = new Vector3(d.x, d.z, 0) * (radius / range);
            dots[i].localPosition = p.magnitude > radius ? p.normalized * radius : p;
        }
    }
}
