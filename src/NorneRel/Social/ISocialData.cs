/*
 * Declares a source of social profile data (ID, name, access token, picture) whose initialization
 * outcome arrives through events.
 */
using System;
using UnityEngine;

namespace NorneRel.Social {

    public interface ISocialData {

        event Action InitComplete;
        event Action InitFailed;

        string SocialID { get; }
        string SocialName { get; }
        string AccessToken { get; }
        Texture2D ProfilePic { get; }

        void Init ();
    }

}
