using UnityEngine;

public class MS_RegionEntity
{
    /// <summary>
    /// 该区域怪物出生点
    /// </summary>
    public Transform[] NPCBornPoints;

    /// <summary>
    /// 当前击杀数量
    /// </summary>
    public int CurrKillCount;

    /// <summary>
    /// 目标击杀数量
    /// </summary>
    public int GoalKillCount;

    /// <summary>
    /// 该区域最大怪物数量
    /// </summary>
    public int MaxNPCCount;

    /// <summary>
    /// 区域位置（玩家站立点）
    /// </summary>
    public Vector3 RegionPos;
}
