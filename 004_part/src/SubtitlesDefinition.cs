/// <summary>
/// Groups the nested SubtitleSize enum, which offers three subtitle sizes.
/// </summary>
public class SubtitlesDefinition
{
    public enum SubtitleSize
    {
        /// <summary>
        /// These take the default values 0, 1 and 2 in order.
        /// </summary>
        SMALL, MEDIUM, LARGE
    }
}
