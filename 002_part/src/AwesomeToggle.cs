using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("UI/Awesome Toggle")]
/// <summary>
/// A 2 State button that can be On or Off and displays custom Graphics for each state. Can be part of a ToggleGroup.
/// </summary>
public partial class AwesomeToggle : Selectable, IToggle, IPointerClickHandler, ISubmitHandler
{
}
