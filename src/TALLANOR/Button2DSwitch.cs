/*
 * An on/off button whose state can be bound to a game setting through Kind; when Kind is None the
 * state lives only in the button. Start reads the stored setting, and each accepted click flips
 * the state, updates Sign and writes the setting back.
 */
using UnityEngine;

namespace TALLANOR
{
    /*
     * class Button2DSwitch
     */
    public class Button2DSwitch : Button2D
    {
        public SpriteRenderer Sign;
        public GameSettingSwtichType Kind;
        /// <summary>
        /// Defaults to on; Start replaces it with the stored setting when Kind is set.
        /// </summary>
        private bool isOn = true;
        /// <summary>
        /// When false, clicks are still reported as handled but the state and setting stay
        /// unchanged.
        /// </summary>
        public bool IsToggleOnClick = true;

        /*
         * INTERFACES
         */

        public bool IsOn
        {
            get
            {
                return isOn;
            }

            // Setting IsOn changes only the state and the visual; it does not write to GameSetting
            // the way a click does.
            set
            {
                isOn = value;
                UpdateSign(isOn);
            }
        }

        public override void Start()
        {
            base.Start();

            if (Kind != GameSettingSwtichType.None)
                isOn = GameSetting.GetSwtich(Kind);

            UpdateSign(isOn);
        }

        public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
        {
            if (base.ProcessInput(pressed, hold, released, ray))
            {
                if (!IsToggleOnClick)
                {
                    return true;
                }

                isOn = !isOn;
                UpdateSign(isOn);
                SwitchIt(isOn);
                return true;
            }

            return false;
        }

        /*
         * INTERNAL METHODS
         */

        private void UpdateSign(bool isOn)
        {
            // Sign is visible only while the switch is off.
            Sign.gameObject.SetActive(!isOn);
        }

        private void SwitchIt(bool isOn)
        {
            if(Kind != GameSettingSwtichType.None)
                GameSetting.SetSwitch(Kind, isOn);
        }


    }
}
