/// <summary>
/// Currencies of prices (global namespace).
/// </summary>
public enum Currencies
{
    /// <summary>
    /// Members take values 0 to 4 in this order, so inserting one renumbers those after it.
    /// </summary>
    Gold,
    Crystal,
    RealMoney,
    RewardedVideo,
    OfferWall
}
