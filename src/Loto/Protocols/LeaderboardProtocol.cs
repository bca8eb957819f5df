/*
 * Request and response shapes for the leaderboard around command: the request asks for count
 * entries, 10 by default, and the response holds the player's own entry plus top and scores arrays
 * of Player records with name, score, avatar and rank.
 */
using Loto.Utility;

namespace Loto.Protocols
{
	public class LeaderboardProtocol
	{
		[System.Serializable]
		public class Request : SerializableBase<Request>
		{
			public string cmd = "around";
			public string uid;
			public int count = 10;

			public Request()
			{
				this.uid = DeviceID.GenerateDeviceUID();
				this.count = 10;
			}
		}

		[System.Serializable]
		public class Response : SerializableBase<Response>
		{
			public string status = string.Empty;

			public Player player = new Player();
			public Player[] top = new Player[0];

			public string cmd = string.Empty;
			public Player[] scores  = new Player[0];
		}

		[System.Serializable]
		public class Player : SerializableBase<Player>
		{
			public string username = string.Empty;
			public int score = 0;
			public string avatar = string.Empty;

			public int rank = 0;
		}
	}
}
