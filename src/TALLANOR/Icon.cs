/*
 * Treats an AnimatedSprite as a two-state toggle, playing its "on" or "off" animation and
 * remembering which was last requested.
 */
using UnityEngine;

namespace TALLANOR
{
    public class Icon : AnimatedSprite
    {
        private bool _isOn = true;

        public void On()
        {
            Play("on");
            _isOn = true;
        }

        public void Off()
        {
            Play("off");
            _isOn = false;
        }

        /// <summary>
        /// Setting the property replays the animation even when the value is unchanged; reading it
        /// returns the cached flag, which starts true.
        /// </summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (value)
                {
                    On();
                }
                else
                {
                    Off();
                }
            }
        }
    }
}
