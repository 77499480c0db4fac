// Stand-in for Google Play Games for Unity (GooglePlayGames, GooglePlayGames.BasicApi): a sign-in
// stand-in. Nobody is signed in until the game asks (localUser.Authenticate); then, on the next frame,
// the local account of the setting PlayGamesPlatform.LocalAccount (id, name; the host or a test may
// replace it; null makes sign-in fail) is signed in. Activate makes this platform Social.Active.
// Achievement progress reported while signed in is kept (ReportedProgress: a test can read it); reports
// while signed out answer false. SignOut signs the user out.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequireGooglePlus()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public class Account
        {
            public string Id = "g00000000000000000001";
            public string Name = "Local Player";
        }

        // The account a sign-in signs in (setting for the host and tests; null: sign-in fails).
        public static Account LocalAccount = new Account();

        public static bool DebugLogEnabled { get; set; }

        static PlayGamesPlatform s_instance;

        public static PlayGamesPlatform Instance
        {
            get { return s_instance ?? (s_instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        readonly User _user = new User();

        public readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

        PlayGamesPlatform()
        {
        }

        public ILocalUser localUser
        {
            get { return _user; }
        }

        public void SignOut()
        {
            _user.SignOut();
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool signedIn = _user.authenticated;
            if (signedIn)
            {
                ReportedProgress[achievementID] = progress;
            }
            Answer(callback, signedIn);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Answer(callback, _user.authenticated);
        }

        // The achievements screen is the service's own UI; there is no screen here.
        public void ShowAchievementsUI()
        {
            Debug.Log("PlayGamesPlatform: achievements UI requested");
        }

        static void Answer(Action<bool> callback, bool ok)
        {
            if (callback != null)
            {
                NextFrame.Post(() => callback(ok));
            }
        }

        class User : ILocalUser
        {
            Account _account;

            public string id
            {
                get { return _account != null ? _account.Id : null; }
            }

            public bool authenticated
            {
                get { return _account != null; }
            }

            public void Authenticate(Action<bool> callback)
            {
                NextFrame.Post(() =>
                {
                    _account = LocalAccount;
                    if (callback != null)
                    {
                        callback(_account != null);
                    }
                });
            }

            public void SignOut()
            {
                _account = null;
            }
        }
    }
}
