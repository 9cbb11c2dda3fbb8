/*
 * Records a squad setup change after it has happened. The caller passes the earlier setup as XML,
 * and the constructor serializes the current squads as the new setup. Execute does nothing because
 * the change is already applied; Undo and Redo load one snapshot or the other back.
 */
using System.Xml;
using EvteLio.Commands;
using EvteLio.TXEditor;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class ChangeSquadSetup : ICommand, IRedoableCommand, IUndoableCommand
		{
			private XmlNode originalSetup;
			private XmlNode newSetup;

			public ChangeSquadSetup(XmlNode originalSetup)
			{
				this.originalSetup = originalSetup;

				XmlDocument xmlDocument = new XmlDocument();
				newSetup = MissionSettings.Instance.SquadsToXml(xmlDocument);
				xmlDocument.AppendChild(newSetup);
				CommandName = "Squad setup changed";
			}

			public void Execute()
			{
			}
			
			public void Undo()
			{
				MissionSettings.Instance.SquadsFromXml(originalSetup);
			}

			public void Redo()
			{
				MissionSettings.Instance.SquadsFromXml(newSetup);
			}
			
			public string CommandName
			{
				get;
				set;
			}
		}
	}
}
