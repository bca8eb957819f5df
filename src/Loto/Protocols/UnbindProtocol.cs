/*
 * Request for the unbind command; the device UID goes in a field named uuid rather than uid.
 */
using Loto.Network.Property;
using Loto.Utility;

namespace Loto.Protocols
{

	public class UnbindProtocol
	{
		[System.Serializable]
		public class Request : SerializableBase<Request>
		{
			public int id = 136;
			public string uuid;
			public string cmd;

			public Request()
			{
				this.uuid = DeviceID.GenerateDeviceUID();
				this.cmd = "unbind";
			}
		}
	}
}
