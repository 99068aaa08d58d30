/// <summary>
/// The licence server's answer to a licence check; only Ok activates the licence.
/// </summary>
public enum LicenseCheckResponseType
{
    Ok,
    DoesNotExist,
    UsedTooMuch,
    UsedTooMuchInPeriod,
    Expired,
    NeedsUpdatedProduct,
    ServerMessage,
    WrongFormat,
    IncompatibleOS
}
