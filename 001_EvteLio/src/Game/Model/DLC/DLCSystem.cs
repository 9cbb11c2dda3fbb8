using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using GarroTix.Core;

namespace Game.Model.DLC
{
	/// <summary>
	/// Downloadable content of the game. A pack counts as used once the store reports it owned and
	/// its Apply has run; the used ids are kept in the save game's DLC element. The store decides
	/// ownership: ids in a loaded save that the store does not report owned are dropped.
	/// </summary>
	public class DLCSystem
	{
		private static DLCSystem instance;
		public static DLCSystem Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DLCSystem();
				}
				return instance;
			}
		}

		private readonly Dictionary<uint, IDLCItem> items = new Dictionary<uint, IDLCItem>();
		private readonly List<uint> usedDLC = new List<uint>();

		private DLCSystem()
		{
			items[PreorderPack.ID] = new PreorderPack();
			items[SkinsPack.ID] = new SkinsPack();
			items[SkinsBehemothPack.ID] = new SkinsBehemothPack();
			items[ChapterPack.ID] = new ChapterPack();
			items[FOFPack.ID] = new FOFPack();
			items[SOHPack.ID] = new SOHPack();
			items[DOHPack.ID] = new DOHPack();
			items[BSPack.ID] = new BSPack();
			items[ATAPack.ID] = new ATAPack();
			items[BOSPack.ID] = new BOSPack();
		}

		public bool IsUsed(uint id)
		{
			return usedDLC.Contains(id);
		}

		/// <summary>
		/// Applies every pack the store reports owned that is not used yet, for content bought
		/// outside the game; saves and announces DLCInstalled on the purchase queue when one was
		/// applied.
		/// </summary>
		public void HandleOuterDLCPurchase()
		{
			bool installed = false;
			foreach (KeyValuePair<uint, IDLCItem> item in items)
			{
				if (!usedDLC.Contains(item.Key) && IsOwned(item.Key))
				{
					Debug.Log("DLC installed: " + item.Value.Name);
					item.Value.Apply();
					usedDLC.Add(item.Key);
					installed = true;
				}
			}

			if (installed)
			{
				GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
				MessageBroker.Instance.SendMessage(CombatViewQueues.PurchaseQueue, this, PurchaseMessages.DLCInstalled, null);
			}
		}

		/// <summary>
		/// Opens the store overlay on the game's page.
		/// </summary>
		public void CallDLCOverlay()
		{
			CallDLCOverlay(0);
		}

		/// <summary>
		/// Opens the store overlay on the page of the pack; 0 is the game's own page.
		/// </summary>
		public void CallDLCOverlay(uint dlcId)
		{
			Steamworks.SteamInterface.Friends.ActivateGameOverlayToStore(dlcId);
		}

		public void Clear()
		{
			usedDLC.Clear();
		}

		/// <summary>
		/// Writes one Item element with the id of each used pack under the DLC element.
		/// </summary>
		public void SaveUsedDLC(XmlNode root)
		{
			foreach (uint id in usedDLC)
			{
				XmlElement item = root.OwnerDocument.CreateElement("Item");
				XmlHelper.SetAttribute(item, "id", id);
				root.AppendChild(item);
			}
		}

		public void LoadUsedDLC(XmlNode root)
		{
			usedDLC.Clear();
			foreach (XmlNode item in root.SelectNodes("Item"))
			{
				uint id = XmlHelper.GetAttribute<uint>(item, "id");
				if (IsOwned(id) && !usedDLC.Contains(id))
				{
					usedDLC.Add(id);
				}
			}
		}

		private bool IsOwned(uint id)
		{
			return Steamworks.SteamInterface.Apps.IsDlcInstalled(id);
		}
	}
}
