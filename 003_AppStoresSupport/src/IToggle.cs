/// <summary>
/// Toggle contract with a settable on/off state, used by AwesomeToggleGroup.
/// </summary>
public interface IToggle
{
    bool isOn { get; set; }
}
