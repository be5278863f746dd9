/// <summary>
/// Four vote models with implicit values, KANO at 0 through YN at 3.
/// </summary>
public enum VoteModelType
{
    KANO, SWOT, POID_TOP,YN
}
