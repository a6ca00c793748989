/*
 * Fills a social row either to nudge an idle friend (SetupMessage) or to invite a friend
 * (SetupInviteFriend), and keeps the item type, social id and level id for the read-only
 * properties. Each setup sets the friend name, a localized text whose key is Reengage plus the
 * item type, a profile picture and an icon sprite. Friend pictures go through SocialHelper, while
 * invite pictures are downloaded by a coroutine and attached as a child sprite under profilePic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static PPLSDK;

namespace TALLANOR
{
	public class Button2DReengageBar : Button2DCheckbox
	{
		public TextCtrl FriendName;
		public TextCtrl MessageName;
		public SwitchSprite Icon;
		public Transform profilePic;

		Request.ItemType itemType;
		string socialId;
		int levelId;

		/**
		 * INTERFACE
		 */

		public Request.ItemType ItemType { get { return itemType; } }
		public string SocialId { get { return socialId; } }
		public int LevelId { get { return levelId; } }

		public void SetupMessage(string socialId, Request.ItemType itemType, int idleDays, int levelId = 0)
		{
			this.itemType = itemType;
			this.socialId = socialId;
			this.levelId = levelId;

			// Unlike the message bar there is no fallback name here, so the social id must be
			// present in the friend store.
			FriendName.Text = FriendStore.GetFriendDataBySocialId (socialId).Name;
			MessageName.Text = getMessageText (itemType, idleDays);

			// Message profile image
			SocialHelper.LoadProfilePicture(socialId, profilePic);

			Icon.ChangeSprite (getIconName (itemType));
		}

		public void SetupInviteFriend(InvitableFriendData friendData)
		{
			itemType = Request.ItemType.Invite;

			FriendName.Text = friendData.Name;
			// levelId is passed as the idle-days argument, but that argument only changes Move
			// text, so it has no effect for Invite.
			MessageName.Text = getMessageText (itemType, levelId);
			// For invites the stored social id is the invitation id.
			socialId = friendData.InvitationId;

			StartCoroutine(loadProfilePic(profilePic, friendData.ProfilePictureUrl));

			Icon.ChangeSprite (getIconName (itemType));
		}

		private string getMessageText(Request.ItemType itemType, int idleDays = 0)
		{
			string message = "Reengage" + itemType.ToString ();
			string temp = Localization.T(message);

			if (itemType == Request.ItemType.Move) {
				// More than 365 idle days is shown as 3; any other count is written as is, so 20
				// stays 20.
				string idleWeek = idleDays > 365 ? "3" : idleDays.ToString();
				temp = temp.Replace ("{0}", idleWeek);
			}

			return temp;
		}

		private string getIconName(Request.ItemType itemType)
		{
			string iconName = "Social_";

			if (itemType == Request.ItemType.Invite) {
				iconName += "InviteFriend";
			} else if (itemType == Request.ItemType.Heart) {
				iconName += "SendHeart";
			} else if (itemType == Request.ItemType.Move) {
				iconName += "SendMove";
			}

			return iconName;
		}

		private IEnumerator loadProfilePic(Transform target, string url)
		{
			WWW www = new WWW (url);

			yield return www;

			if (www.texture != null) {
				GameObject image = new GameObject ("image");
				SpriteRenderer sp = image.AddComponent<SpriteRenderer> ();

				sp.sprite = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f), 1f);
				sp.sprite.name = "image";

				image.transform.parent = target;
				// Sprite.Create used 1 pixel per unit, so this scale makes the picture 100 local
				// units tall whatever the texture size; for example, a 50-pixel-high texture gets
				// scale 2.
				image.transform.localScale = Vector3.one * 100 / www.texture.height;
				image.transform.localPosition = Vector3.zero;
				image.transform.localRotation = Quaternion.identity;
				// Puts the picture on the target's layer so it is drawn by the same camera as the
				// row.
				image.layer = target.gameObject.layer;
			}
		}
	}
}
