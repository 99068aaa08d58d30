/// <summary>
/// An empty class that declares no members, data or behaviour.
/// </summary>
public class ParentAreaButtonClickEvent 
{
}
