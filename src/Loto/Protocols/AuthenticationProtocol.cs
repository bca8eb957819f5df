/*
 * JSON message shapes for the server's init command: Request gathers the device UID, app version,
 * language and account details, and Response carries the profile, balances, bonus and medal data
 * the server returns. GetUID exposes the same device UID the requests carry.
 */
using Loto.Network.Property;
using Loto.Utility;

namespace Loto.Protocols
{

	public class AuthenticationProtocol
	{
		public static string GetUID()
		{
			return DeviceID.GenerateDeviceUID();
		}

		[System.Serializable]
		public class Request : SerializableBase<Request>
		{
			public int id = 0;

			public string cmd = "init";
			public string uid;
			public string username;
			public string version;
			public int score = 0;

			public int acc_type;
			public string acc_id;
			public string avatar;
			public string lang;

			/// <summary>
			/// ava_url is stored as avatar; uid, version and lang come from the device, the app and
			/// TextManager rather than from parameters.
			/// </summary>
			public Request(string username = "", int acc_type = 0, string acc_id = "", string ava_url = "")
			{
				this.uid = DeviceID.GenerateDeviceUID();
				this.version = UnityEngine.Application.version;
				this.lang = TextManager.GetLanguageISO();

				this.username = username;
				this.acc_type = acc_type;
				this.acc_id = acc_id;
				this.avatar = ava_url;
			}
		}

		/// <summary>
		/// Every field starts with a non-null default; exps starts as a two-element array.
		/// </summary>
		[System.Serializable]
		public class Response : SerializableBase<Response>
		{
			public string status = string.Empty;

			public string username = string.Empty;
			public int balance = 0;

			public bool ad_enable = true;
			public string[] disabled_ads = new string[0];

			public string cmd = string.Empty;
			public int new_mail = 0;
			public int daily_bonus_level = 0;
			public bool new_medals = false;
			public int second_balance = 0;
			public int medals_reward = 0;
			public bool daily_bonus = false;
			public int exp = 0;
			public int medal_score = 0;
			public int daily_reward = 0;
			public int id = 0;
			public int[] medals = new int[0];
			public string avatar = string.Empty;
			public int quest_ver = 0;
			public int[] exps = new int[2];
			public int lvl = 0;
		}
	}
}
