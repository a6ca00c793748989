/*
 * Defines the account manager contract. Init takes game credentials. Login, Logout and Relogin
 * return nothing, and outcomes are exposed as events. LogTypeChanged carries the new LoginType:
 * Offline, OnlineDevice or OnlineSocial.
 */
using System;

namespace NorneRel.Account
{
    public interface IAccountManager
    {
        event Action<LoginType> LogTypeChanged;
        event Action InitComplete;
        event Action LoginComplete;
        event Action LoginFailed;
        event Action LogoutComplete;
        event Action LogoutFailed;

        LoginType LogStatus { get; }
        string AccountId { get; }
        string SocialId { get; }
        string AccessToken { get; }
        string UserItemId { get; }
        string SocialUserName { get; }

        void Init(string gameId, string gameToken, string gameVersion, bool isStraightToSocial = false);
        void Login();
        void Logout();
        void Relogin();
    }

    public enum LoginType
    {
        Offline,
        OnlineDevice,
        OnlineSocial
    }
}
