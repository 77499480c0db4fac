// Stand-in for the Unity engine: UnityEngine.Social and UnityEngine.SocialPlatforms (the social platform interfaces and the
// local platform that Social.Active answers with until another platform is activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
    }

    // No platform service on this machine: the user signs in only if a host or test says so.
    public class LocalUser : ILocalUser
    {
        public bool willAuthenticate;
        public string id { get; set; } = "0";
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = willAuthenticate;
            callback?.Invoke(authenticated);
        }
    }

    public class Local : ISocialPlatform
    {
        readonly LocalUser m_user = new LocalUser();

        public ILocalUser localUser => m_user;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(true);

        public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(true);

        public void ShowAchievementsUI() { }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform : Local { }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_active;
        public static ISocialPlatform Active
        {
            get => s_active ?? (s_active = new Local());
            set => s_active = value;
        }
    }
}
