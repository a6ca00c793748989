// Stand-in for the maker's in-house SDK: the social helper (PPLSDK.SocialHelper). Sign-in is local; nothing is sent to a social network.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Login signs in to the local account at once. Friend lists are empty; invites, items and requests
/// cannot be sent and answer false; feeds and events are not posted; there are no profile pictures.
/// </summary>
public class LocalSocialHelper : ISocialHelper
{
    bool initialised;

    public bool IsSessionValid { get { return PPLSDK.IsLoggedInWithValidSession; } }
    public bool IsInitialised { get { return initialised; } }
    public string AccessToken { get { return string.Empty; } }
    public string SocialUserId { get { return PPLSDK.SocialUserId; } }

    public void Init(Action callback)
    {
        initialised = true;
        if (callback != null)
            callback();
    }

    public void Login(Action<bool, string> callback, string[] extraPermissions = null)
    {
        PPLSDK.SignIn();
        if (callback != null)
            callback(true, PPLSDK.SocialUserId);
    }

    public void Logout()
    {
        PPLSDK.SignOut();
    }

    public void GetFriends(Action<bool, FriendDataList> callback)
    {
        if (callback != null)
            callback(true, new FriendDataList());
    }

    public void GetInviatableFriends(Action<bool, InvitableFriendList> callback)
    {
        if (callback != null)
            callback(true, new InvitableFriendList());
    }

    public void SendItem(string message, string itemId, string[] to, Action<bool, string, string[]> callback, string title = "")
    {
        NotSent(callback);
    }

    public void AskItem(string message, string itemId, Action<bool, string, string[]> callback, string title = "")
    {
        NotSent(callback);
    }

    /// <summary>Opens the invite-all dialog of the social network; there is none.</summary>
    public void Invite(string message)
    {
    }

    public void Invite(string message, string[] to, Action<bool, string, string[]> callback, string title = "")
    {
        NotSent(callback);
    }

    public void SendRequest(string message, Action<bool, string, string[]> callback, string title = "", string[] to = null, List<object> filters = null, string[] excludesIds = null)
    {
        NotSent(callback);
    }

    public void DeleteRequest(string requestId)
    {
    }

    public void PostActivityFeed(string actionString, Dictionary<string, string> parameters)
    {
    }

    public void LogEvent(string eventName, Dictionary<string, object> parameters = null, float sum = 0)
    {
    }

    public void LoadProfilePicture(string socialId, Transform target)
    {
    }

    public void GetProfilePictureBySocialId(string socialId, Action<Texture> textureCallback)
    {
        if (textureCallback != null)
            textureCallback(null);
    }

    public void GetProfilePictureByUrl(string url, Action<Texture> textureCallback)
    {
        if (textureCallback != null)
            textureCallback(null);
    }

    static void NotSent(Action<bool, string, string[]> callback)
    {
        if (callback != null)
            callback(false, string.Empty, new string[0]);
    }
}
