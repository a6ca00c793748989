/*
 * Base for portal objects. PlayAnimation starts a 0.3-second timer that Update counts down,
 * cross-fading layer 0 back to default when it runs out. The destroy methods do nothing, so the
 * cube destroy paths do not remove portals. Only the parameterless constructor creates
 * OutputMessageList.
 */
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.State;
using System.Collections.Generic;
using UnityEngine;

namespace GameScenes.Data.GameObject.Portal
{
	public abstract class GenericPortal : AbstractGameObject
	{
        public enum PortalEventType
        {
            WarpOut,
            WarpIn
        }

        protected float animDuration = 0;
        public string PortalName{ get; protected set; }
        public int PortalPairId{ get; protected set; }

        public GenericPortal()
        {
            OutputMessageList = new List<MessageData>();
        }

        public GenericPortal(string portalName, int pairId)
        {
            PortalName = portalName;
            PortalPairId = pairId;
        }

        public override void Update()
        {
            if (animDuration > 0)
            {
                animDuration -= Time.deltaTime;
                // Fires once, on the frame the timer crosses zero; the else branch keeps the timer
                // at zero.
                if (animDuration <= 0)
                {
                    animator.CrossFade("default", 0.1f, 0);
                }
            }
            else
            {
                animDuration = 0;
            }
        }

        public override void Destroy()
        {
        }

        public override void InDirectDestroy()
        {
        }

        public override void DestroyNoScore()
        {
        }

        protected void PlayAnimation()
        {
            animDuration = 0.3f;
        }
	}
}
