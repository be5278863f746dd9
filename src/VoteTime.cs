/// <summary>
/// Vote stages whose declared order gives values WAIT_ROOM 0 through END 4.
/// </summary>
public enum VoteTime
{
    WAIT_ROOM,
    VOTING,
    RESULT,
    CLOSE,
    END
}
