/*
 * Declares social login and logout, with events for the login outcome and a logged-in flag.
 */
using System;

namespace NorneRel.Social {

    public interface ISocialLogging {
        event Action LoginCompleted;
        event Action LoginFailed;

        bool IsLogin { get; }

        void Login ();

        void Logout ();
    }

}
