/*
 * Serializable chest records and a list wrapper around them, both turned to and from JSON through
 * SerializableBase; ChestList is the data that ChestModel stores and syncs.
 */
using UnityEngine;
using System.Collections.Generic;
using Loto.Utility;

namespace Loto.Models
{
	[System.Serializable]
	public class Chest : SerializableBase<Chest>
	{
		public ChestType Type;
		public long Timestamp;
		public int Cost;
		public int Id;
		public bool InInventory;

		public Chest(int id = 0, ChestType type = ChestType.None, long timestamp = 0, int openPrice = 0)
		{
			this.Id = id;
			this.Type = type;
			this.Timestamp = timestamp;
			this.Cost = openPrice;
		}

		/// <summary>
		/// Clears type, time and cost but keeps Id and InInventory.
		/// </summary>
		public void Reset()
		{
			Timestamp = 0;
			this.Type = ChestType.None;
			this.Cost = 0;
		}
	}

	[System.Serializable]
	public class ChestList : SerializableBase<ChestList>
	{
		public List<Chest> Chests;

		/// <summary>
		/// Keeps the passed list itself, so later changes to that list show here; the IEnumerable
		/// overload copies instead.
		/// </summary>
		public ChestList(List<Chest> chests)
		{
			this.Chests = chests;
		}

		public ChestList(IEnumerable<Chest> chests)
		{
			this.Chests = new List<Chest>(chests);
		}

		public ChestList()
		{
			this.Chests = new List<Chest>();
		}
	}
}
