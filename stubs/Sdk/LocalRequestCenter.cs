// Stand-in for the maker's in-house SDK: the request center (PPLSDK.RequestCenter / CYROTO.RequestCenter) and its Request model. Requests live on the server; offline there are none.
using System;
using System.Collections.Generic;

/// <summary>A gift or ask between friends, as the server lists it.</summary>
public class Request
{
    public enum ItemType
    {
        Heart,
        MapPiece,
        Move,
        MoreMove,
        Invite
    }

    public enum RequestActionType
    {
        Send,
        Ask,
        Request
    }

    public string requestId;
    public string fromSocialId;
    public RequestActionType actionType;
    public ItemType itemType;
    public int levelId;
}

/// <summary>
/// The inbox is empty and nothing can be sent: reads answer an empty list or 0, and sending or
/// accepting answers false.
/// </summary>
public class LocalRequestCenter
{
    public void GetMessage(Action<List<Request>> callback)
    {
        if (callback != null)
            callback(new List<Request>());
    }

    public void GetMessageCount(Action<int> callback)
    {
        if (callback != null)
            callback(0);
    }

    public void AcceptSendRequest(List<Request> requests, Action<bool> callback)
    {
        if (callback != null)
            callback(false);
    }

    public void AcceptAskRequest(List<Request> requests, Action<bool> callback)
    {
        if (callback != null)
            callback(false);
    }

    public void SendToFriend(Request.ItemType itemType, string[] toSocialIds, int levelId, string message, Action<bool> callback)
    {
        if (callback != null)
            callback(false);
    }

    public void AskFromFriend(Request.ItemType itemType, Action<bool> callback)
    {
        if (callback != null)
            callback(false);
    }
}
