/// <summary>
/// 固定提现档位: the balance (yuan) and the account level it needs.
/// </summary>
public class CustomWithdrawData
{
    public float balance_value;
    public int require_level;
}
