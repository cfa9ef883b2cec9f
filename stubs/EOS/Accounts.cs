// Stand-in for Epic Online Services: Auth and Connect sign-in, which succeed for the one local user (answers on the next Tick).
using Epic.OnlineServices.Logging;
using Epic.OnlineServices.Platform;

namespace Epic.OnlineServices.Auth
{
    public enum LoginCredentialType { Password = 0, ExchangeCode = 1, PersistentAuth = 2, DeviceCode = 3, Developer = 4, RefreshToken = 5, AccountPortal = 6, ExternalAuth = 7 }

    [System.Flags]
    public enum AuthScopeFlags { NoFlags = 0, BasicProfile = 1, FriendsList = 2, Presence = 4 }

    public class Credentials
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public LoginCredentialType Type { get; set; }
    }

    public class LoginOptions
    {
        public Credentials Credentials { get; set; }
        public AuthScopeFlags ScopeFlags { get; set; }
    }

    public class LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public EpicAccountId LocalUserId { get; set; }
    }

    public delegate void OnLoginCallback(LoginCallbackInfo data);

    public class CopyUserAuthTokenOptions { }

    public class Token
    {
        public string AccessToken { get; set; }
        public EpicAccountId AccountId { get; set; }
    }

    public sealed class AuthInterface
    {
        static bool signedIn;
        readonly PlatformInterface platform;
        internal AuthInterface(PlatformInterface platform) { this.platform = platform; }

        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            // Any non-null credentials sign in, whatever their id, token or type. The real Auth
            // service checks them.
            var ok = options != null && options.Credentials != null;
            platform.Later(() =>
            {
                if (ok) signedIn = true;
                LoggingInterface.Write("LogEOSAuth", LogLevel.Info, ok ? "Login succeeded: " + EpicAccountId.Local : "Login failed: no credentials");
                completionDelegate?.Invoke(new LoginCallbackInfo { ResultCode = ok ? Result.Success : Result.InvalidParameters, LocalUserId = ok ? EpicAccountId.Local : null });
            });
        }

        public Result CopyUserAuthToken(CopyUserAuthTokenOptions options, EpicAccountId localUserId, out Token outUserAuthToken)
        {
            outUserAuthToken = null;
            if (!signedIn || localUserId != EpicAccountId.Local) return Result.InvalidUser;
            outUserAuthToken = new Token { AccessToken = "eg1~" + localUserId, AccountId = localUserId };
            return Result.Success;
        }
    }
}

namespace Epic.OnlineServices.Connect
{
    public class Credentials
    {
        public string Token { get; set; }
        public ExternalCredentialType Type { get; set; }
    }

    public class UserLoginInfo
    {
        public string DisplayName { get; set; }
    }

    public class LoginOptions
    {
        public Credentials Credentials { get; set; }
        public UserLoginInfo UserLoginInfo { get; set; }
    }

    public class LoginCallbackInfo
    {
        public Result ResultCode { get; set; }
        public ProductUserId LocalUserId { get; set; }
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public delegate void OnLoginCallback(LoginCallbackInfo data);

    public class CreateUserOptions
    {
        public ContinuanceToken ContinuanceToken { get; set; }
    }

    public class CreateUserCallbackInfo
    {
        public Result ResultCode { get; set; }
        public ProductUserId LocalUserId { get; set; }
    }

    public delegate void OnCreateUserCallback(CreateUserCallbackInfo data);

    public class CreateDeviceIdOptions
    {
        public string DeviceModel { get; set; }
    }

    public class CreateDeviceIdCallbackInfo
    {
        public Result ResultCode { get; set; }
    }

    public delegate void OnCreateDeviceIdCallback(CreateDeviceIdCallbackInfo data);

    public sealed class ConnectInterface
    {
        static bool deviceIdCreated;  // kept by the device, as the service's own store keeps it
        readonly PlatformInterface platform;
        internal ConnectInterface(PlatformInterface platform) { this.platform = platform; }

        // An Epic token must come from Auth (CopyUserAuthToken); a device id login needs no token but the device's id, made by
        // CreateDeviceId, and the user's display name.
        public void Login(LoginOptions options, object clientData, OnLoginCallback completionDelegate)
        {
            var credentials = options?.Credentials;
            // An Epic token is only checked for being non-empty, not matched against Auth, which
            // the real service verifies.
            var result = credentials == null ? Result.InvalidParameters
                : credentials.Type == ExternalCredentialType.Epic && string.IsNullOrEmpty(credentials.Token) ? Result.InvalidAuth
                : credentials.Type == ExternalCredentialType.DeviceidAccessToken && string.IsNullOrEmpty(options.UserLoginInfo?.DisplayName) ? Result.InvalidParameters
                : credentials.Type == ExternalCredentialType.DeviceidAccessToken && !deviceIdCreated ? Result.NotFound
                : Result.Success;
            platform.Later(() =>
            {
                LoggingInterface.Write("LogEOSConnect", LogLevel.Info, "Login: " + result);
                completionDelegate?.Invoke(new LoginCallbackInfo { ResultCode = result, LocalUserId = result == Result.Success ? ProductUserId.Local : null });
            });
        }

        public void CreateDeviceId(CreateDeviceIdOptions options, object clientData, OnCreateDeviceIdCallback completionDelegate)
        {
            var result = string.IsNullOrEmpty(options?.DeviceModel) ? Result.InvalidParameters : deviceIdCreated ? Result.DuplicateNotAllowed : Result.Success;
            if (result == Result.Success) deviceIdCreated = true;
            platform.Later(() => completionDelegate?.Invoke(new CreateDeviceIdCallbackInfo { ResultCode = result }));
        }

        public void CreateUser(CreateUserOptions options, object clientData, OnCreateUserCallback completionDelegate)
        {
            var ok = options?.ContinuanceToken != null;
            platform.Later(() => completionDelegate?.Invoke(new CreateUserCallbackInfo { ResultCode = ok ? Result.Success : Result.InvalidParameters, LocalUserId = ok ? ProductUserId.Local : null }));
        }
    }
}
