public class TK_LevelEntity
{
    /// <summary>
    /// 该关最大敌机数量
    /// </summary>
    public int MaxNPCCount;

    /// <summary>
    /// 目标击杀数量
    /// </summary>
    public int GoalKillCount;
}
