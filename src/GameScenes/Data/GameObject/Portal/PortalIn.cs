/*
 * Entry side of a portal pair: it queues a WarpOut message carrying the portal name, pair id,
 * position and cube type, and plays the entry ray animation.
 */
using GameScenes.Data.GameObject.State;
using System.Collections.Generic;
using UnityEngine;

namespace GameScenes.Data.GameObject.Portal
{
	public class PortalIn : GenericPortal
	{
        /// <summary>
        /// With no explicit base call, this runs GenericPortal's parameterless constructor, which
        /// creates OutputMessageList before ExecutePortal adds to it.
        /// </summary>
        public PortalIn(string portalName, int pairId)
        {
            PortalName = portalName;
            PortalPairId = pairId;
        }

        public void ExecutePortal(Vector2 position, CubeType cubeType)
        {
            MessageData message = new MessageData();
            message.From = (int)MessageType.TileBomb;
            message.To = (int)MessageType.Board;
            message.EventType = (int) PortalEventType.WarpOut;
            List<object> data = new List<object>();
            data.Add (PortalName);
            data.Add(PortalPairId);
            data.Add(position);
            data.Add(cubeType);
            message.Data = data;
            OutputMessageList.Add(message);
        }

        public void PlayEntryAnimation()
        {
            PlayAnimation();
            // The 0.3-second timer is set first, so Update returns the portal to default after the
            // entry ray plays.
            animator.CrossFade("portal_ray_entry", 0.1f, 0);
        }
	}
}
