/*
 * Declares delegate types for callbacks that take no argument or one object argument.
 */
using UnityEngine;

namespace EvteLio.TXEditor
{
	public class Events
	{
		public delegate void NoParams();
		public delegate void OneParam(object param1);
	}
}
