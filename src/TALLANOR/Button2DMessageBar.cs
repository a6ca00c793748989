/*
 * Fills one message row from a Request by looking up the sender's name, building localized message
 * text, loading the sender's profile picture and picking an icon sprite. SetupMessage must run
 * before the Request property or the private helpers are used, because the helpers read the stored
 * request field as well as their parameters.
 */
using System;
using UnityEngine;
using static PPLSDK;

namespace TALLANOR
{
	public class Button2DMessageBar : Button2DCheckbox
	{
		public TextCtrl FriendName;
		public TextCtrl MessageName;
		public SwitchSprite Icon;
		public Transform profilePic;

		private Request request;

		/**
		 * INTERFACE
		 */

		public Request Request { get { return request; } }

		public void SetupMessage (Request request)
		{
			this.request = request;

			FriendData fd = FriendStore.GetFriendDataBySocialId (request.fromSocialId);
			// Falls back to a fixed label when the sender is not in the friend store.
			FriendName.Text = fd != null ? fd.Name : "Your Friend";
			MessageName.Text = getMessageText (request.actionType, request.itemType);

			// Message profile image
			SocialHelper.LoadProfilePicture(request.fromSocialId, profilePic);

			Icon.ChangeSprite (getIconName (request.actionType, request.itemType));
		}

		private string getMessageText(Request.RequestActionType actionType, Request.ItemType itemType)
		{
			// The localization key is the action name followed by the item name, so Send with
			// MapPiece gives the key SendMapPiece.
			string message = request.actionType.ToString () + request.itemType.ToString ();
			string temp = Localization.T(message);

			if (request.itemType == Request.ItemType.MapPiece && request.actionType == Request.RequestActionType.Send) {
				// Chapter keys are one-based: levelId 0 fills {0} with the translation of
				// Chapter1.
				temp = temp.Replace ("{0}", Localization.T("Chapter" + (request.levelId + 1)));
			} else if (itemType == Request.ItemType.Move) {
				temp = temp.Replace ("{0}", request.levelId.ToString ());
			}

			return temp;
		}

		private string getIconName(Request.RequestActionType actionType, Request.ItemType itemType)
		{
			// The name joins the MSG_ prefix, a direction and an item, so a Request for a Heart
			// gives MSG_SendHeart; a value that matches no branch adds nothing.
			string iconName = "MSG_";

			if (request.actionType == Request.RequestActionType.Request) {
				iconName += "Send";
			} else if (request.actionType == Request.RequestActionType.Send) {
				iconName += "Got";
			}

			if (request.itemType == Request.ItemType.MapPiece) {
				iconName += "Map";
			} else if (request.itemType == Request.ItemType.Heart) {
				iconName += "Heart";
			} else if (request.itemType == Request.ItemType.Move) {
				iconName += "Move";
			}

			return iconName;
		}
	}
}
