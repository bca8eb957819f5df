/*
 * Base whose type parameter is the subclass itself, so Deserialize returns that subclass; both
 * directions use Unity's JsonUtility on public serializable fields.
 */
using UnityEngine;

namespace Loto.Utility
{
	[System.Serializable]
	public abstract class SerializableBase<T> where T : SerializableBase<T>
	{
		protected SerializableBase()
		{
		}

		public string Serialize()
		{
			return JsonUtility.ToJson(this);
		}

		public static T Deserialize(string json)
		{
			return JsonUtility.FromJson<T>(json);
		}
	}
}
