/*
 * Acts as a button for one leaderboard or invite slot. The slot is set up as a friend score, the
 * user's own score, an "invite all" entry, or an invite for one friend. Setup picks a click type,
 * and ProcessInput reads it: only the two invite types open an invite dialog, while None and
 * SendHeart make the slot ignore input. A friend's heart cooldown is read from PersistentStorage
 * under "SendHeart:" plus the social id. A successful single invite refills the slot with the next
 * friend taken from a shared list of random indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendSlot : TALLANOR.Button2D
{
    /// <summary>
    /// Decides what a tap does; it stays None until a setup method sets it.
    /// </summary>
    private enum FriendSlotClickType
    {
        None,
        InviteAll,
        InviteFriend,
        SendHeart,
    }

    public Transform        ToggleInvite;
    public Transform        ToggleRegular;
    public Transform        ToggleCrown;
    public Transform        ToggleFriendText;
    public Transform        ToggleFriendGem;
    public Transform        ProfilePicHolder;
    public tk2dTextMesh     RankText;
    public TextCtrl         ScoreText;
    public TextCtrl         NameText;

    private string socialId = string.Empty;
    private FriendSlotClickType clickType;
    /// <summary>
    /// A list of indices into the invitable-friend list, shared by reference with the caller, so
    /// removals here are seen by everyone holding that list.
    /// </summary>
    private List<int> randomFriendToBeInvitedList;

    #region Setup
    /// <summary>
    /// Fills the rank, score, name and picture, then picks SendHeart or None from the stored time
    /// of the last heart sent to this friend.
    /// </summary>
    public void SetupFriendScore(string socialId, int score, int rank)
    {
        setupBasicScore(score, rank);

        var friendData = PPLSDK.FriendStore.GetFriendDataBySocialId(socialId);

        NameText.Text = friendData.Name;
        PPLSDK.SocialHelper.LoadProfilePicture(socialId, ProfilePicHolder);

        var denySendHeart = false;
        var dataLastTimeSentHeart = PersistentStorage.GetString("SendHeart:" + socialId);
        if (!string.IsNullOrEmpty(dataLastTimeSentHeart))
        {
            try
            {
                DateTime lastTimeSentHeart = DateTime.Parse(dataLastTimeSentHeart);
                // The cooldown is in minutes: 5 in debug builds, or the GameConfig value
                // otherwise. For example, with a heart sent at 12:00 and a debug check at 12:03, 3
                // < 5, so sending is denied.
                var inverval = UnityEngine.Debug.isDebugBuild ? 5 : GameConfig.inst.SentHeartToFriendCountDown;
                if ((DateTime.Now - lastTimeSentHeart).TotalMinutes < inverval)
                {
                    denySendHeart = true;
                }
            }
            catch (Exception)
            {
                UnityEngine.Debug.LogError("Cannot Parse String [" + dataLastTimeSentHeart + "] To DateTime");
                // A stored value that cannot be parsed is logged and treated as still cooling
                // down.
                denySendHeart = true;
            }
        }
        setSentHeartButton(denySendHeart == false);

        NameText.SetColor(new Color(0.43f, 0.35f, 0.20f));
        NameText.SetDropShadowColor(new Color(0.96f, 0.87f, 0.61f, 0.81f));

        // The id is stored last; sendHeartToFriendCallback uses it as the storage key.
        this.socialId = socialId;
    }

    /// <summary>
    /// When logged out, the slot shows "You" and loads no picture, and clickType is not changed
    /// here.
    /// </summary>
    public void SetupUserScore(int score, int rank)
    {
        setupBasicScore(score, rank);

        if (PPLSDK.IsLoggedInWithValidSession)
        {
            NameText.Text = PPLSDK.SocialName;
            PPLSDK.SocialHelper.LoadProfilePicture(PPLSDK.SocialUserId, ProfilePicHolder);
        }
        else
        {
            NameText.Text = "You";
        }

        NameText.SetColor(new Color(0.43f, 0.35f, 0.20f));
        NameText.SetDropShadowColor(new Color(0.96f, 0.87f, 0.61f, 0.81f));

    }

    /// <summary>
    /// Only the invite toggles are turned on; other toggles, texts and the picture are left as they
    /// were.
    /// </summary>
    public void SetupFriendInviteAll()
    {
        ToggleInvite.gameObject.SetActive(true);
        ToggleFriendText.gameObject.SetActive(true);
        ToggleFriendGem.gameObject.SetActive(true);
        clickType = FriendSlotClickType.InviteAll;
    }

    /// <summary>
    /// Also called again by onInviteFriendCallback to rebind the same slot. Each call starts
    /// another download coroutine that adds a new image under ProfilePicHolder.
    /// </summary>
    public void SetupFriendInvite(InvitableFriendData friendData, List<int> randomFriendToBeInvitedList)
    {
        ToggleInvite.gameObject.SetActive(true);

        ToggleFriendText.gameObject.SetActive(false);
        ToggleFriendGem.gameObject.SetActive(false);

        NameText.gameObject.SetActive(true);

        StartCoroutine(loadProfilePic(ProfilePicHolder, friendData.ProfilePictureUrl));

        NameText.Text = friendData.Name;
        NameText.SetColor(new Color(0.43f, 0.35f, 0.20f));
        NameText.SetDropShadowColor(new Color(0.96f, 0.87f, 0.61f, 0.81f));

        clickType = FriendSlotClickType.InviteFriend;

        // For invite slots the invitation id, not a social id, is what gets sent to the invite
        // call.
        this.socialId = friendData.InvitationId;

        this.randomFriendToBeInvitedList = randomFriendToBeInvitedList;
    }

    private void setupBasicScore(int score, int rank)
    {
        ToggleInvite.gameObject.SetActive(false);
        NameText.gameObject.SetActive(true);

        ToggleRegular.gameObject.SetActive(true);

        RankText.text = rank.ToString();
        RankText.Commit();
        ScoreText.Text = score.ToString("N0", Localization.ci);
    }
    #endregion

    /// <summary>
    /// isValid lets the caller keep the base button's press tracking while still suppressing the
    /// action.
    /// </summary>
    public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray, bool isValid = true)
    {
        // Returns before the base button processes input, so slots that are not invite slots never
        // track presses.
        if (clickType == FriendSlotClickType.None || clickType == FriendSlotClickType.SendHeart)
        {
            return false;
        }

        if (base.ProcessInput(pressed, hold, released, ray) && isValid)
        {
            if (clickType == FriendSlotClickType.InviteAll)
            {
                PPLSDK.SocialHelper.Invite("Let's play Jewel Cubes");
            }
            else if (clickType == FriendSlotClickType.InviteFriend)
            {
                PPLSDK.SocialHelper.Invite ("Let's play Jewel Cubes", new []{ socialId }, onInviteFriendCallback);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ignored on failure or when no indices remain; otherwise the first index is removed from the
    /// shared list and the slot shows that invitable friend. For example, with [4, 9], the slot
    /// shows friend 4 and the list becomes [9].
    /// </summary>
    private void onInviteFriendCallback(bool success, string requestId, string[] friendIds)
    {
        if (!success)
            return;

        if (randomFriendToBeInvitedList.Count == 0)
            return;

        var indexToRemove = randomFriendToBeInvitedList.First();
        randomFriendToBeInvitedList.Remove(indexToRemove);

        var friendData = PPLSDK.FriendStore.GetInvitableFriendList().ElementAt(indexToRemove);

        SetupFriendInvite(friendData, randomFriendToBeInvitedList);
    }

    #region Send Heart
    private void setSentHeartButton(bool enabled)
    {
        if (enabled)
        {
            clickType = FriendSlotClickType.SendHeart;
        }
        else
        {
            clickType = FriendSlotClickType.None;
        }
    }

    /// <summary>
    /// On success sending is blocked and the current local time is stored under "SendHeart:" plus
    /// socialId, which SetupFriendScore parses later.
    /// </summary>
    private void sendHeartToFriendCallback(bool success)
    {
        if (success)
        {
            setSentHeartButton(false);
            PersistentStorage.SetString("SendHeart:" + socialId, DateTime.Now.ToString());
        }
    }
    #endregion

    #region Show Profile
    /// <summary>
    /// Waits for the download and builds the sprite only when a texture arrived; it adds nothing
    /// otherwise.
    /// </summary>
    private IEnumerator loadProfilePic(Transform target, string url)
    {
        var www = new WWW (url);
        yield return www;
        if (www.texture != null)
        {
            var image = new GameObject("image");
            var sp = image.AddComponent<SpriteRenderer> ();

            // With 1 pixel per unit the sprite is as many units tall as the texture is in pixels,
            // and the scale on the next lines cancels that out.
            sp.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 1.0f);
            sp.sprite.name = "image";

            image.transform.parent = target;
            // The image is scaled to 100 local units tall whatever its size; for example, a
            // 50-pixel-high texture gets scale 2.
            image.transform.localScale = Vector3.one * 100.0f / www.texture.height;
            image.transform.localPosition = Vector3.zero;
            image.transform.localRotation = Quaternion.identity;
            // Copies the holder's layer so the image is drawn by the same camera as the slot.
            image.layer = target.gameObject.layer;
        }
    }
    #endregion
}
