/// <summary>
/// Exposes Contribution as a PropertyType member whose value equals TokenType.Contribution.
/// </summary>
public class RechargeConfigManager
{
    public enum PropertyType
    {
        Contribution = (int)TokenType.Contribution,
    }
}
