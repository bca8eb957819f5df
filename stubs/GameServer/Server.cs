// Stand-in for the game's server: one process with the account API (HTTP) and the Photon endpoint, both on 127.0.0.1.
namespace GameServer
{
    public sealed class Server
    {
        private AccountApi accounts;

        private Server()
        {
        }

        public int HttpPort { get; private set; }

        public int PhotonPort { get; private set; }

        public PhotonServer Photon { get; private set; }

        /// <summary>Starts both endpoints; a port of 0 takes a free loopback port.</summary>
        public static Server Start(int httpPort, int photonPort)
        {
            var server = new Server();
            server.accounts = new AccountApi(httpPort);
            server.Photon = new PhotonServer(photonPort, new RoomRules(), new CustomOperations());
            server.HttpPort = server.accounts.Port;
            server.PhotonPort = server.Photon.Port;
            return server;
        }

        public void Stop()
        {
            Photon.Stop();
            accounts.Stop();
        }
    }
}
