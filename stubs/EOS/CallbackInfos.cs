// Stand-in for Epic Online Services: callback info types named by the SDK's delegates (src/EOS) that the game never receives here.

namespace Epic.OnlineServices.Leaderboards
{
    /// <summary>
    /// Every class here is empty, whereas the SDK's callback info types carry data fields.
    /// </summary>
    public class OnQueryLeaderboardUserScoresCompleteCallbackInfo { }
}

namespace Epic.OnlineServices.Lobby
{
    public class CreateLobbyCallbackInfo { }
    public class DestroyLobbyCallbackInfo { }
    public class JoinLobbyAcceptedCallbackInfo { }
    public class JoinLobbyCallbackInfo { }
    public class KickMemberCallbackInfo { }
    public class LeaveLobbyCallbackInfo { }
    public class LobbyInviteAcceptedCallbackInfo { }
    public class LobbyInviteReceivedCallbackInfo { }
    public class LobbyMemberStatusReceivedCallbackInfo { }
    public class LobbyMemberUpdateReceivedCallbackInfo { }
    public class LobbySearchFindCallbackInfo { }
    public class LobbyUpdateReceivedCallbackInfo { }
    public class PromoteMemberCallbackInfo { }
    public class QueryInvitesCallbackInfo { }
    public class RejectInviteCallbackInfo { }
    public class SendInviteCallbackInfo { }
    public class UpdateLobbyCallbackInfo { }
}

namespace Epic.OnlineServices.Mods
{
    public class EnumerateModsCallbackInfo { }
    public class InstallModCallbackInfo { }
    public class UninstallModCallbackInfo { }
    public class UpdateModCallbackInfo { }
}

namespace Epic.OnlineServices.P2P
{
    public class OnIncomingConnectionRequestInfo { }
    public class OnIncomingPacketQueueFullInfo { }
    public class OnQueryNATTypeCompleteInfo { }
    public class OnRemoteConnectionClosedInfo { }
}

namespace Epic.OnlineServices.PlayerDataStorage
{
    public class DeleteCacheCallbackInfo { }
    public class DeleteFileCallbackInfo { }
    public class DuplicateFileCallbackInfo { }
    public class FileTransferProgressCallbackInfo { }
    public class QueryFileCallbackInfo { }
    public class QueryFileListCallbackInfo { }
    public class ReadFileCallbackInfo { }
    public class ReadFileDataCallbackInfo { }
    public class WriteFileCallbackInfo { }
    public class WriteFileDataCallbackInfo { }
}

namespace Epic.OnlineServices.Presence
{
    public class JoinGameAcceptedCallbackInfo { }
    public class PresenceChangedCallbackInfo { }
    public class QueryPresenceCallbackInfo { }
    public class SetPresenceCallbackInfo { }
}

namespace Epic.OnlineServices.Reports
{
    public class SendPlayerBehaviorReportCompleteCallbackInfo { }
}

namespace Epic.OnlineServices.Sanctions
{
    public class QueryActivePlayerSanctionsCallbackInfo { }
}

namespace Epic.OnlineServices.Sessions
{
    public class DestroySessionCallbackInfo { }
    public class EndSessionCallbackInfo { }
    public class JoinSessionAcceptedCallbackInfo { }
    public class JoinSessionCallbackInfo { }
    public class QueryInvitesCallbackInfo { }
    public class RegisterPlayersCallbackInfo { }
    public class RejectInviteCallbackInfo { }
    public class SendInviteCallbackInfo { }
    public class SessionInviteAcceptedCallbackInfo { }
    public class SessionInviteReceivedCallbackInfo { }
    public class SessionSearchFindCallbackInfo { }
    public class StartSessionCallbackInfo { }
    public class UnregisterPlayersCallbackInfo { }
    public class UpdateSessionCallbackInfo { }
}

namespace Epic.OnlineServices.TitleStorage
{
    public class DeleteCacheCallbackInfo { }
    public class FileTransferProgressCallbackInfo { }
    public class QueryFileCallbackInfo { }
    public class QueryFileListCallbackInfo { }
    public class ReadFileCallbackInfo { }
    public class ReadFileDataCallbackInfo { }
}

namespace Epic.OnlineServices.UI
{
    public class HideFriendsCallbackInfo { }
    public class OnDisplaySettingsUpdatedCallbackInfo { }
    public class ShowFriendsCallbackInfo { }
}

namespace Epic.OnlineServices.UserInfo
{
    public class QueryUserInfoByDisplayNameCallbackInfo { }
    public class QueryUserInfoByExternalAccountCallbackInfo { }
    public class QueryUserInfoCallbackInfo { }
}
