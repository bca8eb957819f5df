// The start: does the engine host's part. It registers a builder for each scene and runs the loop from the first one.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Configure(args);
            Scenes.Register();
            Engine.LoadScene(Scenes.FirstLoading);
            Engine.Run(Console.In);
            return 0;
        }

        /// <summary>Seconds between kegs in online games when above zero (--keg-seconds; tests shorten games with the
        /// server's RoomRules.StepSeconds, which must agree); else the game's own Model.Game.OnlineSettings.speed.</summary>
        public static float KegSeconds;

        /// <summary>Applies the command line: --data DIR, --server-http PORT, --server-photon PORT, --step SECONDS, --keg-seconds S.</summary>
        public static void Configure(string[] args)
        {
            Engine.DataFolder = Environment.GetEnvironmentVariable("LOTO_DATA") ?? Engine.DataFolder;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": Engine.DataFolder = args[i + 1]; break;
                    case "--server-http": IPSettings.BillingPort = int.Parse(args[i + 1]); break;
                    case "--server-photon": PhotonServerSettings.Port = int.Parse(args[i + 1]); break;
                    case "--step": Engine.FixedStep = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                    case "--keg-seconds": KegSeconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
        }
    }
}
