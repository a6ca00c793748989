/*
 * Places the heart panel at the top centre of the screen, scaled by Main.APP_SCALE, and turns the
 * normal heart bar on at start.
 */
using UnityEngine;
using System.Linq;

namespace TALLANOR
{
    public class HeartMainPanel : MonoBehaviour
    {
        public Transform NormalHeartBar;
        private Transform Anim;
        private void Start()
        {
            // Screen.width / 2 is integer division before the scale divides it.
            transform.localPosition = new Vector3(Screen.width / 2 / Main.APP_SCALE, Screen.height / Main.APP_SCALE, transform.localPosition.z);
            Anim = transform.FindChild("Anim");
            UpdateSwitchHeartBar();
        }

        public void UpdateSwitchHeartBar()
        {
            var boosters = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
            NormalHeartBar.gameObject.SetActive(true);
        }
    }
}
