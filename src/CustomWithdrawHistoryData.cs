/// <summary>
/// 提现记录: totalPrice in cents; payStatus 0 while under review, non-zero once paid.
/// </summary>
public class CustomWithdrawHistoryData
{
    public int withdrawId;
    public int totalPrice;
    public int payStatus;
    public string createdAt;
}
