/// <summary>
/// 连对奖励: the reward for a streak from questionMinSize to questionMaxSize.
/// </summary>
public class CustomContinueCorrectAwardData
{
    public int questionMinSize;
    public int questionMaxSize;
    public float rewardSize;
}
