/// <summary>
/// 游戏数据的监听: GameData's setters tell each listener of the new value.
/// </summary>
public interface IGameData
{
    void OnCurQuestionNumberChanged(int val);

    void OnCurCorrectSizeChanged(int val);

    void OnCurContinuousCorrectSizeChanged(int val);

    void OnCurLuckyDrawSizeChanged(int val);

    void OnCurLuckyDrawSizeLevelChanged(int val);
}
