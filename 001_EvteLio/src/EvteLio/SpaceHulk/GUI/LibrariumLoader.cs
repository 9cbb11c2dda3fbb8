/*
 * Reads librarium types and items from every XML resource in one data folder into two lists, then
 * answers lookups by id or by type id. A lazily created shared instance holds the lists, though
 * the public constructor also allows separate loaders. LoadXML must run before any lookup, or
 * finds return null and FindAll an empty list. Loading runs once per loader, and prefabs are
 * loaded by name under a fixed resource path and placed at a spawn point.
 */
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI {
	public class LibrariumLoader {
		private const string PathPrefix = "Tutorials/US/Default/";
		private const string Folder = "Data/Librarium";
		private const string TypeNodes = "./ItemType";
		private const string ItemNodes = "./Item";
		private const string LibrariumTypeID = "type";
		private const string NameKey = "nameKey";
		private const string TitleKey = "titleKey";
		private const string HintKey = "hintKey";
		private const string Prefab = "prefab";
		private static LibrariumLoader instance = null;
		
		public static LibrariumLoader Instance {
			get {
				if ( instance == null ) {
					instance = new LibrariumLoader();
				}
				return instance;
			}
		}

		private bool loaded;
		private List<LibrariumItem> items = new List<LibrariumItem>();
		private List<LibrariumType> libTypes = new List<LibrariumType>();

		public LibrariumLoader() {}

		public void LoadXML() {
			if ( loaded ) {
				return;
			}

			// The flag is set before parsing, so if a document throws partway, the lists keep what
			// was read and later calls do not retry.
			loaded = true;

			List<XmlDocument> xmlDocs = Storage.LoadXmlResources( Folder );
			int i = 0;
			foreach ( XmlDocument doc in xmlDocs ) {

				XmlNode root = doc.DocumentElement;
				XmlNodeList list = root.SelectNodes( TypeNodes );
				foreach ( XmlNode node in list ) {
					string id = XmlHelper.GetAttribute<string>( node, LibrariumTypeID );
					string nameKey = XmlHelper.GetAttribute<string>( node, NameKey );
					string titleKey = XmlHelper.GetAttribute<string>( node, TitleKey );
					string hintKey = XmlHelper.GetAttribute<string>( node, HintKey, "HINT_KEY" );

					libTypes.Add( new LibrariumType( id, nameKey, titleKey, hintKey ) );
				}

				// Gather Items
				XmlNodeList itemNodes = root.SelectNodes( ItemNodes );
				foreach ( XmlNode node in itemNodes ) {
					string librariumTypeId = XmlHelper.GetAttribute<string>( node, LibrariumTypeID );
					string nameKey = XmlHelper.GetAttribute<string>( node, NameKey );
					string titleKey = XmlHelper.GetAttribute<string>( node, TitleKey );
					string hintKey = XmlHelper.GetAttribute<string>( node, HintKey, "HINT_KEY" );
					string prefab = XmlHelper.GetAttribute<string>( node, Prefab );

					// An item's id is its position among the items of all files, in load order,
					// so ids are unique across files.
					items.Add( new LibrariumItem( ( i++ ).ToString(), librariumTypeId, nameKey, titleKey, hintKey, prefab ) );
				}
			}
		}

		public LibrariumItem GetItem( string id ) {
			// Returns the first item whose id matches, or null when none does.
			return items.Find( item => item.Id == id );
		}
		public List<LibrariumItem> GetItems( string librariumTypeId ) {
			// Returns a new list, empty when no item has this type id.
			return items.FindAll( item => item.librariumTypeId == librariumTypeId );
		}

		public LibrariumType GetType( string librariumTypeId ) {
			return libTypes.Find( itemType => itemType.Id == librariumTypeId );
		}
		public List<LibrariumType> GetTypes() {
			// Hands out the internal list itself, so a caller that changes it changes the loader's
			// data.
			return libTypes;
		}

		public static GameObject InstantiatePrefab( string prefab, Transform spawnPoint ) {
			// For example, prefab "Marine" loads the resource at "Tutorials/US/Default/Marine".
			GameObject obj = Resources.Load<GameObject>(PathPrefix + prefab);

			// A missing prefab is logged and yields null rather than an exception, so callers must
			// check the result.
			if ( obj == null ) {
				Debug.LogError( "Prefab does not exist: " + prefab );
				return null;
			}

			return InstantiateHelper.InstantiatePrefab( obj, spawnPoint );
		}
	}
}
