/*
 * Request and response shapes for the get_bonus command; the request carries only the command and
 * the device UID, and the response returns both rewards, both balances and the bonus level.
 */
using Loto.Network.Property;
using Loto.Utility;

namespace Loto.Protocols
{
	public class DailyBonusProtocol
	{
		[System.Serializable]
		public class Request : SerializableBase<Request>
		{
			public string cmd = "get_bonus";
			public string uid;

			public Request()
			{
				this.uid = DeviceID.GenerateDeviceUID();
			}
		}

		[System.Serializable]
		public class Response : SerializableBase<Response>
		{
			public string status = string.Empty;

			public string cmd = string.Empty;
			public int reward = 0;
			public int reward_2 = 0;
			public int balance = 0;
			public int second_balance = 0;
			public int daily_bonus_level = 0;
			public int id = 0;
		}
	}
}
