// Stands in for the SmartFox client's SFSDataWrapper: one value with its type tag.
namespace Sfs2X.Entities.Data
{
	public class SFSDataWrapper
	{
		private readonly SFSDataType type;
		private readonly object data;

		public SFSDataWrapper(SFSDataType type, object data)
		{
			this.type = type;
			this.data = data;
		}

		public SFSDataType Type
		{
			get { return type; }
		}

		public object Data
		{
			get { return data; }
		}
	}
}
