// Stands in for the SmartFox client's BaseEvent: an event type with its parameters.
using System.Collections;

namespace Sfs2X.Core
{
	public class BaseEvent
	{
		protected string type;
		protected Hashtable arguments;

		public BaseEvent(string type) : this(type, null)
		{
		}

		public BaseEvent(string type, Hashtable args)
		{
			this.type = type;
			arguments = args ?? new Hashtable();
		}

		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		public Hashtable Params
		{
			get { return arguments; }
			set { arguments = value; }
		}

		public object Target { get; set; }

		public override string ToString()
		{
			return type + " [" + (Target == null ? "null" : Target.ToString()) + "]";
		}
	}
}
