/*
 * Two small data holders: a size paired with a reward, and required and total counts for the next
 * withdrawal.
 */
using UnityEngine;

public class TaskSourceData
{
    public int size;
    public float reward;
}


public class TaskNextWithdrawData
{
    
    public int RequiredSize;
    public int TotalSize;

    public TaskNextWithdrawData(int requiredSize, int totalSize)
    {
        RequiredSize = requiredSize;
        TotalSize = totalSize;
    }
}
