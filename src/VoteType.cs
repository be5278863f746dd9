/// <summary>
/// Two vote types, OBO and ALL, with implicit values 0 and 1.
/// </summary>
public enum VoteType
{
    OBO,
    ALL
}
