/*
 * Request for the get_info command, carrying only the command name and the device UID.
 */
using Loto.Utility;

namespace Loto.Protocols
{
	public class GetInfoProtocol
	{
		[System.Serializable]
		public class Request : SerializableBase<Request>
		{
			public string cmd = "get_info";
			public string uid;

			public Request()
			{
				this.uid = DeviceID.GenerateDeviceUID();
			}
		}
	}
}
