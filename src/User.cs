using System.Collections.Generic;

/// <summary>
/// 用户数据: the WeChat login and the balance info from the server. Each starts as an empty model
/// until it is loaded. Setting the balance info or the level tells the listeners.
/// </summary>
public class User
{
    protected List<IUser> mUserListeners;
    protected WXLoginModel mWXLoginModel;
    protected WithdrawListInfoModel mWithdrawOneInfoModel;
    protected int mUserLV;

    public User(List<IUser> userListeners)
    {
        mUserListeners = userListeners;
        mWXLoginModel = new WXLoginModel();
        mWithdrawOneInfoModel = new WithdrawListInfoModel();
    }

    public WXLoginModel WXLoginModel
    {
        get { return mWXLoginModel; }
        set { mWXLoginModel = value; }
    }

    /// <summary>
    /// 用户-代币-提现信息 (WithdrawInfoOne)
    /// </summary>
    public WithdrawListInfoModel WithdrawOneInfoModel
    {
        get { return mWithdrawOneInfoModel; }
        set
        {
            mWithdrawOneInfoModel = value;
            for (int i = mUserListeners.Count - 1; i >= 0; i--)
            {
                mUserListeners[i].OnUserBalanceChanged(UserBalance);
            }
        }
    }

    /// <summary>
    /// 用户余额, in cents
    /// </summary>
    public int UserBalance
    {
        get { return mWithdrawOneInfoModel.price; }
    }

    public int UserLV
    {
        get { return mUserLV; }
        set
        {
            mUserLV = value;
            for (int i = mUserListeners.Count - 1; i >= 0; i--)
            {
                mUserListeners[i].OnUserLVChanged(mUserLV);
            }
        }
    }

    public int UserId
    {
        get { return mWXLoginModel.userId; }
    }
}
