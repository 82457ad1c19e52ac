// Stand-in for the Android plug-in's event types: an event with its data and the listener delegate.
namespace UnionAssets.FLE
{
	public delegate void DataEventHandlerFunction(CEvent e);

	public class CEvent
	{
		public string name;
		public object data;

		public CEvent(string name, object data)
		{
			this.name = name;
			this.data = data;
		}
	}
}
