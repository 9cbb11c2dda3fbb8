/*
 * Contract for an entry with an Id and name, title and hint keys.
 */
namespace EvteLio.SpaceHulk.GUI
{
	public interface LibrariumBase
	{
		string Id { get; }
		string NameKey { get; }
		string TitleKey { get; }
		string HintKey { get; }
	}
}
