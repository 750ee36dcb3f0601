/// <summary>
/// 用户数据的监听: User tells each listener when the balance info or the level is set.
/// </summary>
public interface IUser
{
    // 当用户余额改变 (in cents)
    void OnUserBalanceChanged(float val);

    // 当用户lv改变
    void OnUserLVChanged(float val);
}
