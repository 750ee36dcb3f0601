/// <summary>
/// 账号等级: the level held up to questionSize right answers.
/// </summary>
public class CustomPlayerLevelData
{
    public int level;
    public int questionSize;
}
