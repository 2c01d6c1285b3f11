/// <summary>
/// 战机或捕鱼场景
/// </summary>
public enum Scene_TYPE
{
    space,
    fish
}
