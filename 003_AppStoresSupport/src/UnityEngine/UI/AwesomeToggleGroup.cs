/*
 * Keeps registered IToggle items mutually exclusive: when one toggle reports that it turned on,
 * every other registered toggle is switched off. Toggles are registered and unregistered by
 * reference, and duplicates are ignored. The group can also report which toggles are on.
 * allowSwitchOff is stored here and raised temporarily by SetAllTogglesOff.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Awesome Toggle Group", 32)]
    [DisallowMultipleComponent]
    public class AwesomeToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        private List<IToggle> m_Toggles = new List<IToggle>();

        protected AwesomeToggleGroup()
        { }

        private void ValidateToggleIsInGroup(IToggle toggle)
        {
            // Throws ArgumentException for a null or unregistered toggle, so NotifyToggleOn never
            // acts on behalf of a toggle outside the group.
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException(string.Format("IToggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
        }

        public void NotifyToggleOn(IToggle toggle)
        {
            ValidateToggleIsInGroup(toggle);

            // disable all toggles in the group
            for (var i = 0; i < m_Toggles.Count; i++)
            {
                // The interface comparison is by reference, so only the notifying instance keeps
                // its state.
                if (m_Toggles[i] == toggle)
                    continue;

                m_Toggles[i].isOn = false;
            }
        }

        public void UnregisterToggle(IToggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        public void RegisterToggle(IToggle toggle)
        {
            // Duplicate registrations are ignored, so each toggle appears at most once and a
            // single UnregisterToggle removes it.
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        /// <summary>
        /// Are any of the Toggles registered with the AwesomeToggleGroup on.
        /// </summary>
        public bool AnyTogglesOn()
        {
            for (var i = 0; i < m_Toggles.Count; i++)
            {
                if (m_Toggles[i].isOn)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the Toggles in the group that are active.
        /// </summary>
        public IEnumerable<IToggle> ActiveToggles()
        {
            for (var i = 0; i < m_Toggles.Count; i++)
            {
                var toggle = m_Toggles[i];
                // Evaluation is lazy: on-states are read while the caller enumerates, not when the
                // method is called.
                if (toggle.isOn)
                    yield return toggle;
            }
        }

        public void SetAllTogglesOff()
        {
            bool oldAllowSwitchOff = m_AllowSwitchOff;
            // allowSwitchOff is raised for the loop and restored afterwards, so any toggle that
            // reads it while being switched off sees true.
            m_AllowSwitchOff = true;

            for (var i = 0; i < m_Toggles.Count; i++)
            {
                m_Toggles[i].isOn = false;
            }

            m_AllowSwitchOff = oldAllowSwitchOff;
        }
    }
}
