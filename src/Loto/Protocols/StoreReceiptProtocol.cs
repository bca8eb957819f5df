/*
 * Request and response shapes for sending a store purchase receipt to the server; IAP holds store,
 * transaction id and payload as strings, and the response returns a status, message and both
 * balances.
 */
using Loto.Utility;

namespace Loto.Protocols
{

	public class StoreReceiptProtocol
	{
		[System.Serializable]
		public class IAP : SerializableBase<IAP>
		{
			public string Store = string.Empty;
			public string TransactionID = string.Empty;
			public string Payload = string.Empty;
		}

		[System.Serializable]
		public class Request : SerializableBase<Request>
		{
			[System.Serializable]
			public class Payload : SerializableBase<Payload>
			{
				public string json = string.Empty;
				public string signature = string.Empty;
			}

			public string uid = DeviceID.GenerateDeviceUID();
			public string game = "loto";
			public string store;
			public Payload receipt;

			/// <summary>
			/// payload must be JSON with json and signature fields; storeName maps to a short code:
			/// GooglePlay gives gp, AppleAppStore gives gc, and any other name gives wp.
			/// </summary>
			public Request(string storeName, string payload)
			{
				receipt = Payload.Deserialize(payload);
				if (storeName == "GooglePlay")
				{
					store = "gp";
				}
				else if (storeName == "AppleAppStore")
				{
					store = "gc";
				}
				else
				{
					store = "wp";
				}
			}
		}

		[System.Serializable]
		public class Response : SerializableBase<Response>
		{
			public string status = string.Empty;
			public string msg = string.Empty;

			public string cmd = string.Empty;
			public int balance = 0;
			public int s_balance = 0;
		}
	}
}
