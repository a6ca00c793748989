/*
 * Declares the contracts that game code uses to reach a remote backend and local storage. An
 * IBackendHandler is set up by Init with game and user credentials, then sends requests whose
 * outcome arrives through a BackendCallback. It exposes RequestStarted and RequestStopped events
 * that carry a URL and method. Request bodies come either as raw strings or as IJsonSerializable
 * objects. ILocalStorage and IModule tie persisted user data to the same handler.
 */
using UnityEngine;

public delegate void BackendCallback(BackendResult result);

public delegate void RequestNotification(string url, string method);

public interface IBackendHandler
{
    event RequestNotification RequestStarted;
    event RequestNotification RequestStopped;

    void Init(MonoBehaviour engine, string gameId, string gameToken, string gameVersion, string userId = null, string userItemId = null, string accessToken = null, float timeout = 20f);
    void MakeBackendRequest(string url, BackendCallback callback);
    void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod);
    void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod);
    string GetUserID();
    string GetUserItemID();
    bool HasInternetConnectivity();
    bool SimulateFailure { get; set; }
}

public interface IJsonSerializable
{
    string ToJson();
}

public interface ISerializer
{
    string Encode(object obj);
    T Decode<T>(string serializedData);
}

public interface IUserData
{
    void GenerateDefaultData();
}

public interface ILocalStorage
{
    /// <summary>
    /// The IUserData and new() constraints let an implementation construct T itself and call
    /// GenerateDefaultData on it without knowing the concrete type.
    /// </summary>
    T LoadUserData<T>(string filename = "", bool generateDefault = true) where T : IUserData, new();
    string LoadData(string filename);
    bool SaveUserData(object dataObject, string filename = "");
}

public interface IModule
{
    void Init(ILocalStorage localStorage, IBackendHandler backendHandler, ILocalStorage previousLocalStorage = null);
}

public enum InternetStatus
{
    /// <summary>
    /// Checking is the first member, so it is 0 and is the value an unset InternetStatus holds.
    /// </summary>
    Checking,
    NoConnectivity,
    Connected,
    BadInternet
}

public interface IInternetChecker
{
    InternetStatus ConnectivityStatus { get; }
}

public interface IUniqueIDProducer
{
    string GetDeviceID();
    string GetAdvertisingID();
}

public interface IAppDetection
{
    bool IsInstalled(string bundleIdentifier);
}

public interface IAdvertisingHandler
{
    void SendAdvertisingToken();
}
