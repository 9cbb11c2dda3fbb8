/*
 * Asset kinds in the editor: Inhouse, Markup or Section.
 */
namespace EvteLio.TXEditor
{
	public enum AssetType
	{
		Inhouse,
		Markup,
		Section
	}
}
