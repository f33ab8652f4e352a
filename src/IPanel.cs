using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// How MenuUI treats an open panel: None is ignored by the "any panel open" checks, Popup
    /// animates and counts as a popup, Main and Panel are full screens.
    /// </summary>
    public enum PanelType
    {
        None,
        Main,
        Panel,
        Popup
    }

    /// <summary>
    /// A screen MenuUI can show, stack and hide.
    /// </summary>
    public interface IPanel
    {
        GameObject gameObject { get; }
        PanelType panelType { get; }
        bool isLocked { get; }
        UnityAction onDidHideEvent { get; set; }
        void forceToHide();
    }
}
