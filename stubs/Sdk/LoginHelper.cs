// Stand-in for the maker's in-house SDK: LoginHelper, sign-in to a local account (no network).
using System;
using System.IO;

/// <summary>
/// Signs in at once as the local account (PPLSDK.AccountId); signed in from the guest, it carries the
/// guest's data into the account, as the SDK does: the player data merged (DataCenter.Transfer), and
/// each other file of the guest that the account has none of yet (progress, gold) as it is. Then it raises the SDK's
/// OnServerLoginEvent and OnLoginSucessEvent and answers the caller. Logout returns to the guest's session.
/// </summary>
public class LoginHelper
{
    static LoginHelper instance;

    public static event Action OnLoginSucessEvent;

    bool loggingIn;

    public static LoginHelper GetInstance()
    {
        if (instance == null)
            instance = new LoginHelper();
        return instance;
    }

    public bool IsLoggingIn()
    {
        return loggingIn;
    }

    public void Login(Action<bool> callback)
    {
        loggingIn = true;
        string guestId = PPLSDK.IsLoggedIn ? null : PPLSDK.AccountId;
        PPLSDK.SocialHelper.Login((success, socialUserId) =>
        {
            loggingIn = false;
            if (success && guestId != null)
            {
                NorneRel.Data.DataCenter.Inst.Transfer(guestId);
                CarryOver(guestId);
            }
            PPLSDK.RaiseServerLogin(success);
            if (success && OnLoginSucessEvent != null)
                OnLoginSucessEvent();
            if (callback != null)
                callback(success);
        });
    }

    /// <summary>The guest's session starts, as the SDK's does, so the game loads the guest's own data.</summary>
    public void Logout()
    {
        PPLSDK.SocialHelper.Logout();
        PPLSDK.RaiseServerLogin(true);
    }

    static void CarryOver(string guestId)
    {
        FileManager.Flush();
        string from = Path.Combine(UnityEngine.Application.persistentDataPath, guestId);
        string to = Path.Combine(UnityEngine.Application.persistentDataPath, PPLSDK.AccountId);
        if (!Directory.Exists(from))
            return;
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            string target = Path.Combine(to, Path.GetFileName(file));
            if (!File.Exists(target))
                File.Copy(file, target);
        }
    }
}
