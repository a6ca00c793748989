/*
 * Defines the contract for a social-network helper. Init takes a completion callback. Login,
 * friend queries, item sending and asking, invites and requests report back through Action
 * callbacks whose first argument is a bool. Profile pictures are handed to a Texture callback or
 * loaded for a target Transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ISocialHelper
{
    bool IsSessionValid { get; }
    bool IsInitialised { get; }
    string AccessToken { get; }
    string SocialUserId { get; }

    void Init(Action callback);
    void Login(Action<bool, string> callback, string[] extraPermissions = null);
    void Logout();
    void GetFriends(Action<bool, FriendDataList> callback);
    void GetInviatableFriends(Action<bool, InvitableFriendList> callback);
    void SendItem(string message, string itemId, string[] to, Action<bool, string, string[]> callback, string title = "");
    void AskItem(string message, string itemId, Action<bool, string, string[]> callback, string title = "");
    void Invite(string message, string[] to, Action<bool, string, string[]> callback, string title);
    /// <summary>
    /// Only message and callback are required. title defaults to an empty string, and to, filters
    /// and excludesIds default to null.
    /// </summary>
    void SendRequest(string message, Action<bool, string, string[]> callback, string title = "", string[] to = null, List<object> filters = null, string[] excludesIds = null);
    void DeleteRequest(string requestId);
    void PostActivityFeed(string actionString, Dictionary<string, string> parameters);
    void LogEvent(string eventName, Dictionary<string, object> parameters = null, float sum = 0);
    void LoadProfilePicture(string socialId, Transform target);
    void GetProfilePictureBySocialId(string socialId, Action<Texture> textureCallback);
    void GetProfilePictureByUrl(string url, Action<Texture> textureCallback);
}
