/// <summary>
/// An immutable pair of an error flag and a message text, both fixed when the struct is built.
/// </summary>
public struct LicenseCheckMessage
{
    //=========================================================================
    public readonly bool IsError;
    public readonly string Message;

    //=====================================
    public LicenseCheckMessage(bool isError, string message)
    {
        IsError = isError;
        Message = message;
    }
}
