// Stand-in for the maker's in-house SDK: the backend client (PPLSDK.BackendHandler) and BackendResult. There is no server: every request answers offline.
using UnityEngine;

public class BackendResult
{
    public bool IsSuccess;
    public string Error;
}

/// <summary>
/// Nothing leaves the machine: each request reports its start and stop and answers a failed
/// result. SimulateFailure is kept for the debug popup's switch.
/// </summary>
public class LocalBackendHandler : IBackendHandler
{
    public event RequestNotification RequestStarted;
    public event RequestNotification RequestStopped;

    string userId;
    string userItemId;

    public bool SimulateFailure { get; set; }

    public void Init(MonoBehaviour engine, string gameId, string gameToken, string gameVersion, string userId = null, string userItemId = null, string accessToken = null, float timeout = 20f)
    {
        this.userId = userId;
        this.userItemId = userItemId;
    }

    public void MakeBackendRequest(string url, BackendCallback callback)
    {
        Offline(url, IWWW2_HttpMethod.GET, callback);
    }

    public void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod)
    {
        Offline(url, httpMethod, callback);
    }

    public void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod)
    {
        Offline(url, httpMethod, callback);
    }

    public string GetUserID()
    {
        return string.IsNullOrEmpty(userId) ? PPLSDK.AccountId : userId;
    }

    public string GetUserItemID()
    {
        return userItemId ?? string.Empty;
    }

    public bool HasInternetConnectivity()
    {
        return false;
    }

    void Offline(string url, IWWW2_HttpMethod method, BackendCallback callback)
    {
        if (RequestStarted != null)
            RequestStarted(url, method.ToString());
        if (RequestStopped != null)
            RequestStopped(url, method.ToString());
        if (callback != null)
            callback(new BackendResult { IsSuccess = false, Error = SimulateFailure ? "simulated failure" : "offline" });
    }
}
