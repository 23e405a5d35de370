// Stand-in for the TapTap SDK (bootstrap, login, anti-addiction): signs in a local user kept in memory for the process.
using System;
using System.Threading.Tasks;
using LeanCloud.Storage;
using TapTap.AntiAddiction.Model;
using TapTap.Bootstrap;
using TapTap.Common;

namespace TapTap.Common
{
    public enum RegionType
    {
        CN,
    }

    public class TapConfig
    {
        public class Builder
        {
            private readonly TapConfig config = new TapConfig();

            /// <summary>
            /// Ignores its argument, as do the other builder methods, so ConfigBuilder returns an
            /// empty TapConfig, unlike the SDK's builder, which keeps each setting.
            /// </summary>
            public Builder ClientID(string clientId)
            {
                return this;
            }

            public Builder ClientToken(string clientToken)
            {
                return this;
            }

            public Builder ServerURL(string serverUrl)
            {
                return this;
            }

            public Builder RegionType(RegionType region)
            {
                return this;
            }

            public TapConfig ConfigBuilder()
            {
                return config;
            }
        }
    }
}

namespace TapTap.Bootstrap
{
    public static class TapBootstrap
    {
        public static void Init(TapConfig tapConfig)
        {
        }
    }

    /// <summary>The signed-in user; only LoginWithTapTap creates one.</summary>
    public class TDSUser : LCUser
    {
        private static TDSUser current;

        public string OpenId { get; private set; }

        public string Name { get; private set; }

        public static Task<TDSUser> GetCurrent()
        {
            return Task.FromResult(current);
        }

        /// <summary>
        /// Opens no TapTap login: the first call makes an in-memory user with random ids, named by
        /// TAPTAP_USER_NAME or else TapPlayer.
        /// </summary>
        public static Task<TDSUser> LoginWithTapTap()
        {
            if (current == null)
            {
                string name = Environment.GetEnvironmentVariable("TAPTAP_USER_NAME");
                TDSUser user = new TDSUser();
                user.ObjectId = Guid.NewGuid().ToString("N").Substring(0, 24);
                user.OpenId = Guid.NewGuid().ToString("N");
                user.Name = string.IsNullOrEmpty(name) ? "TapPlayer" : name;
                user.values["nickname"] = user.Name;
                user.values["avatar"] = "Avatar_1";
                current = user;
            }
            return Task.FromResult(current);
        }

        public static Task Logout()
        {
            current = null;
            return Task.CompletedTask;
        }
    }
}

namespace TapTap.Login
{
    public class Profile
    {
        public string openid { get; set; }

        public string name { get; set; }
    }

    public static class TapLogin
    {
        /// <summary>The signed-in user's profile, or null when nobody is signed in.</summary>
        public static Task<Profile> FetchProfile()
        {
            TDSUser user = TDSUser.GetCurrent().Result;
            Profile profile = user == null ? null : new Profile { openid = user.OpenId, name = user.Name };
            return Task.FromResult(profile);
        }
    }
}

namespace TapTap.AntiAddiction.Model
{
    public class AntiAddictionConfig
    {
        public string gameId { get; set; }

        public bool showSwitchAccount { get; set; }
    }
}

namespace TapTap.AntiAddiction
{
    public static class AntiAddictionUIKit
    {
        /// <summary>The code the SDK reports when the player may go on playing.</summary>
        public const int LoginSuccess = 500;

        private static Action<int, string> callback;

        public static void Init(AntiAddictionConfig config, Action<int, string> cb)
        {
            TapTapAntiAddictionManager.AntiAddictionConfig = config;
            callback = cb;
        }

        /// <summary>
        /// Ignores both arguments and reports LoginSuccess to the Init callback at once, skipping
        /// the SDK's anti-addiction check.
        /// </summary>
        public static void Startup(string userIdentifier, bool useTapLogin)
        {
            callback?.Invoke(LoginSuccess, "login success");
        }
    }

    public class TapTapAntiAddictionManager
    {
        public static AntiAddictionConfig AntiAddictionConfig { get; internal set; } = new AntiAddictionConfig();
    }
}
