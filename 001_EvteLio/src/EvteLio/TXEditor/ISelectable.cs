/*
 * Exposes callbacks for being selected and being deselected.
 */
namespace EvteLio.TXEditor
{
	using static Events;

	public interface ISelectable
	{
		NoParams OnSelected { get; set; }
		NoParams OnDeselected { get; set; }
	}
}
