/*
 * Declares a plain challenge-result value type and two holders of constant string keys, one for
 * level challenges and one for messages.
 */
using UnityEngine;
using Soldevia;

namespace Soldevia
{
	/// <summary>
	/// Carries no constants, only per-instance values: the two player ids, the achieved score
	/// against the score to beat, a message, and an object id.
	/// </summary>
	public struct FinishedChallenge
	{
		public string dareMessage;
		public string ChallengeFromId;
		public string ChallengeToId;
		public int score;
		public int scoreToBeat;
		public string challengeObjectId;
	}

	public struct LevelChallenge
	{
		public const string name = "LevelChallenge";
		/// <summary>
		/// Lower-case "objectId" differs in style from the PascalCase keys; Messages uses the same
		/// key.
		/// </summary>
		public const string ObjectId = "objectId";
		public const string LevelData = "LevelData";
		public const string Version = "Version";
		public const string ChallengeFromId = "ChallengeFromId";
		public const string ChallengeFromName = "ChallengeFromName";
		public const string Score = "Score";
		public const string ChallengeToId = "ChallengeToId";
		public const string ChallengeToName = "ChallengeToName";
		public const string LevelSeed = "LevelSeed";
	}

	public struct Messages
	{
		public const string name = "Messages";
		public const string ObjectId = "objectId";
		public const string Title = "Title";
		public const string Message = "Message";
		public const string MessageToId = "MessageToId";
		public const string RewardType = "RewardType";
		public const string RewardAmount = "RewardAmount";
	}
   
}
