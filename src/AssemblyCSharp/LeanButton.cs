/*
 * A placeholder class that declares only an empty default constructor and holds no state.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class LeanButton
	{
		public LeanButton ()
		{
		}
	}
}
