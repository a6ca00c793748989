/*
 * Exit side of a portal pair; PlayExitAnimation cross-fades to portal_ray_exit, and the base
 * Update returns to default after 0.3 seconds.
 */
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.State;
using UnityEngine;

namespace GameScenes.Data.GameObject.Portal
{
	public class PortalOut : GenericPortal
	{
        public PortalOut(string portalName, int pairId)
        {
            PortalName = portalName;
            PortalPairId = pairId;
        }

        public void PlayExitAnimation()
        {
            PlayAnimation();
            animator.CrossFade("portal_ray_exit", 0.1f, 0);
        }
	}
}
