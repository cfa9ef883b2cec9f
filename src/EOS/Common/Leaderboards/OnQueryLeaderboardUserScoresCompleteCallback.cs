/*
 * Leaderboard user-score query result callback: the public form takes the info object, and the
 * internal StdCall form takes a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Leaderboards
{
	public delegate void OnQueryLeaderboardUserScoresCompleteCallback(OnQueryLeaderboardUserScoresCompleteCallbackInfo data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	internal delegate void OnQueryLeaderboardUserScoresCompleteCallbackInternal(IntPtr data);
}
