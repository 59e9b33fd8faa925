/*
 * Groups the game voting error codes as static ints, numbered consecutively from 301 to 307, on an
 * otherwise empty model type.
 */
namespace SELSALIO.Models
{
	public class LGMError : LGMObject
	{
		public static int errorGameVotingAlreadyActivated		= 301;
		public static int errorGameVotingIncorrectSuggestion	= 302;
		public static int errorGameVotingIncorrectSubject		= 303;
		public static int errorGameVotingAlreadyVoted			= 304;
		public static int errorGameVotingNotInvolved			= 305;
		public static int errorGameVotingNotActivated			= 306;
		public static int errorGameCantVote						= 307;
	}
}
