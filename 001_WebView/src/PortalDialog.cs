/*
 * Dialog subclass whose Create opens the prefab at Dialogs/PortalDialog and passes the optional
 * exit callback to the base Create.
 */
using System;
using UnityEngine;


public class PortalDialog : Dialog {
    [Header("Global Objects")]
    [SerializeField]
    private GameObject dialogBase;


    public static PortalDialog Create(Action onExit = null) {
        return Create<PortalDialog>("Dialogs/PortalDialog", onExit, null, true);
    }
}
