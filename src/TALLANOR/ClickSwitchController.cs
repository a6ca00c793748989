/*
 * Defines state values for clickable controls (up, down, disabled) and for on/off switches.
 */
using UnityEngine;

namespace TALLANOR {
    public enum CLICK_STATE {
        UP,
        DOWN,
        DISABLED,
    }

    public enum SWITCH_STATE {
        ON,
        OFF,
    }
}
