using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using Davinci.Unity.Utils;

namespace Renlenia.GameRoomMatchMakeHelper
{
	/**
	 * A class providing utility methods on setting room properties and
	 * generating a room filter query for a specified room search.
	 */
	internal static class GameRoomQuery
	{
		/// <summary>
		/// Photon SQL lobbies filter only on properties named C0 to C9, so these keys must stay in
		/// that form.
		/// </summary>
		public const string PropName_MissionId	= "C0";
		public const string PropName_Invited	= "C1";
		public const string PropName_Creator	= "C2";
		public const string PropName_Rank		= "C3";

		public const int Search_Difficulty_Except_Story	= -1;

		#region --- constructors & destructor

		/// <summary>
		/// The SqlLobby type is what lets the search expressions below filter rooms in this lobby.
		/// </summary>
		static readonly TypedLobby mWorldLobby = new TypedLobby("worldLobby", LobbyType.SqlLobby);
		public static TypedLobby WorldLobby { get { return mWorldLobby; } }

		static readonly TypedLobby mSingleGameLobby = new TypedLobby("singleGameLobby", LobbyType.Default);
		public static TypedLobby SingleGameLobby { get { return mSingleGameLobby; } }
		#endregion


		#region --- public methods
		/**
		 * the method to make a room properties name that are set on the lobby.
		 * @return the method-result
		 */
		public static string[] makeRoomPropsForLobby()
		{
			// Must list the same keys makeRoomProps sets, or the lobby cannot filter on them.
			return new string[] {
				GameRoomQuery.PropName_MissionId,
				GameRoomQuery.PropName_Invited,
				GameRoomQuery.PropName_Creator,
				GameRoomQuery.PropName_Rank,
			};
		}


		/**
		 * the method to make room properties.
		 * @return the method-result
		 */
		public static Hashtable makeRoomProps(string missionId, object invited, long creator, int rank)
		{
			Hashtable props	= new Hashtable();

			props.Add(GameRoomQuery.PropName_MissionId, missionId);
			// Stored as a string so it matches the quoted value built by
			// appendRoomInvitedQueryExpression, which also uses ToString().
			props.Add(GameRoomQuery.PropName_Invited, invited.ToString());
			props.Add(GameRoomQuery.PropName_Creator, creator);
			props.Add(GameRoomQuery.PropName_Rank, rank);

			return props;
		}
		#endregion


		#region --- public methods (for search expression)
		/**
		 * append a room-mission search-expression to a given builder,
		 * @return a builder itself.
		 */
		public static StringBuilder appendRoomMissionQueryExpression(this StringBuilder builder, string[] missionIds) {
			builder.Append('(').Append(GameRoomQuery.PropName_MissionId);

			if (missionIds.Length == 1) {
				builder.AppendFormat("=\"{0}\"", escapeQueryString(missionIds[0]));
			}
			else {
				// For example, {"a","b"} gives (C0 IN("a","b")), while a single id gives (C0="a").
				var missions	= string.Join(",", missionIds.Select((a) => string.Format("\"{0}\"", escapeQueryString(a))).ToArray());
				builder.AppendFormat(" IN({0})", missions);
			}

			builder.Append(')');
			return builder;
		}

		/**
		 * append a room-invited search-expression to a given builder,
		 * @return a builder itself.
		 */
		public static StringBuilder appendRoomInvitedQueryExpression(this StringBuilder builder, object o)
		{
			builder.AppendFormat("({0}=\"{1}\")", GameRoomQuery.PropName_Invited, escapeQueryString(o.ToString()));
			return builder;
		}

		/**
		 * append a room-creator search-expression to a given builder,
		 * @return a builder itself.
		 */
		public static StringBuilder appendRoomCreatorQueryExpression(this StringBuilder builder, long[] userIds)
		{
			builder.Append('(').Append(GameRoomQuery.PropName_Creator);

			if (userIds.Length == 1) {
				// Left unquoted because the creator is stored as a number.
				builder.Append('=').Append(userIds[0]);
			}
			else {
				var creators	= string.Join(",", userIds.Select((a) => a.ToString()).ToArray());
				builder.AppendFormat(" IN({0})", creators);
			}

			builder.Append(')');
			return builder;
		}

		/**
		 * append a room-rank search-expression to a given builder,
		 * @return a builder itself.
		 */
		public static StringBuilder appendRoomRankQueryExpression(this StringBuilder builder, int rank)
		{
			builder.AppendFormat("({0}={1})", GameRoomQuery.PropName_Rank, rank);
			return builder;
		}

		/**
		 * escape a string value to be quoted in a search-expression.
		 * @return the escaped value.
		 */
		static string escapeQueryString(string value)
		{
			// Doubling a double quote keeps it inside the quoted literal, e.g. a"b becomes a""b;
			// null passes through unchanged.
			return (value == null) ? value : value.Replace("\"", "\"\"");
		}
		#endregion


		#region --- public methods (to make search conditions)
		public static long[] getUsersFriendIds()
		{
			return UniqueComponent<gv>.Instance.AcceptedFriends.Select((gv.Friend friend) => friend.UserInfo.Id).ToArray();
		}

		public static long[] getUsersTeamMemberIds()
		{
			long userId	= UniqueComponent<gv>.Instance.user.Id;
			// The player's own id is left out of the list.
			return UniqueComponent<gv>.Instance.TeamMemberList.Select((gv.TeamMember member) => member.Id).Where((a) => (a != userId)).ToArray();
		}
		#endregion
	}
}
