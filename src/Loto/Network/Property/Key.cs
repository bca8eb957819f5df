/*
 * Byte-backed enumerations that name the keys and values used with the network layer. They give
 * player and room property keys, event parameter keys, booster fields, the enumerated values
 * stored under such keys, and event and custom operation codes. Each class only groups nested
 * enums and holds no data or behavior.
 */
namespace Loto.Network.Property
{
    public class Key
    {
        /// <summary>
        /// Every member has an explicit value in a byte enum, so each fits in one byte, and
        /// renumbering a member changes every value stored or compared under it.
        /// </summary>
        public enum Player : byte
        {
            load = 1,
            ready = 2,
            status = 3,
            condition = 4,

            winningCondition = 5,

            balanceSilver = 6,
            balanceGold = 7,

            avatar = 8,

            UUID = 9
        }

        public enum Room : byte
        {
            timeCreate = 1,
            timeClose = 2,
            timeStart = 3,
            timeEnd = 4,

            Speed = 5,

            bank = 6,

            bet = 7
        }

        /// <summary>
        /// Event keys start at 0, while Player and Room keys start at 1.
        /// </summary>
        public enum Event : byte
        {
            closeRoom = 0,
            kegs = 1,
            tickets = 2,
            booster = 3,
            condition = 4,
            startRang = 5,
            finishRang = 6,
            startExp = 7,
            finishExp = 8,
            startLevel = 9,
            finishLevel = 10,
            checkedNumbers = 11,

            chests = 12,
            gameStatus = 13,

            expLevels = 14
        }

        public enum Booster : byte
        {
            name = 0,
            ticket = 1
        }
    }

    /// <summary>
    /// Gives the enumerated contents for several keys, for example the Speed, Ready and Load
    /// states.
    /// </summary>
    public class Value
    {
        public enum Speed :byte
        {
            slow = 0,
            normal = 1,
            fast = 2
        }

        public enum Ready : byte
        {
            unready = 0,
            ready = 1
        }

        public enum Load : byte
        {
            none = 0,
            load = 1,
            loaded = 2
        }

        public enum Status : byte
        {
            readyToGame = 0
        }

        public enum Booster : byte
        {
            torchlight = 0,
            returnMiss = 1,
            autoOneCheck = 2,
            autoFiveCheck = 3,
            addTicket = 4,
        }

        public enum GameStatus : byte
        {
            abandonGame = 0
        }
    }

    public class Event
    {
        public enum Code : byte
        {
            custom = 10
        }
    }

    public class CustomEvent
    {
        /// <summary>
        /// Operation codes 61 to 64, kept separate from the Event.Code value 10.
        /// </summary>
        public enum Code : byte
        {
            OpenChest = 61,
            SendChestToInventory = 62,
            GetCollectionInfo = 63,
            GetChestsInfo = 64
        }
    }

    

}
