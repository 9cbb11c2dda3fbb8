/*
 * Builds a level from mission XML in two stages. Constructing an instance reads the grid offset
 * and the tiles node's m and n counts. InstantiateLevel then places the shared grid, adds a
 * "level" object holding a box-collider plane on the grid layer, parses the Info node and starts
 * loading the scene prefab. Its callback, LevelLoaded, handles VFX visibility, camera bounds and
 * the scene container; camera bounds read gridPos, so they are only right after InstantiateLevel
 * has run. The static methods fill an SHModel from the level/Model object elements, dispatching on
 * their type and resolving each through GetComponentNode.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.Core;
using UnityEngine;
using EnumEx = GarroTix.Core.EnumEx;
using EvteLio.MissionControlSystem;

namespace GarroTix.NetworkedCombatSystem
{
    public class SceneLoader
    {                                
        private List<EvteLio.TXEditor.SceneAsset> sceneAssets;
        /// <summary>
        /// Only x and z are read from the XML; y stays zero.
        /// </summary>
        private Vector3 offset = Vector3.zero;
        /// <summary>
        /// LoadLevel replaces this with 2 whatever the XML holds, so grid positions, bounds and
        /// collider sizes are all in units of two.
        /// </summary>
        private float scale = 1.0f;
        /// <summary>
        /// Set by InstantiateLevel and read by CreateCameraBoundsForLevel.
        /// </summary>
        private Vector3 gridPos;
        /// <summary>
        /// Read from the "m" and "n" attributes of the tiles node; m feeds the z positions and
        /// vertical camera bounds below, n the x ones.
        /// </summary>
        private int m, n;

        /// <summary>
        /// Kept so InstantiateLevel and LevelLoaded can later read the prefab attribute and the
        /// parent's Info node.
        /// </summary>
        private XmlNode sceneData;

        public SceneLoader(XmlNode data)
        {
            this.LoadLevel(data);
        }
                     
        private void LoadLevel(XmlNode data)
        {            
            this.sceneData = data;

            #region Retrieve the data that we need for the level
            // -> In Levelmaker the level and grid are always scaled by 2
            offset.x = DataHelper.ParseFloat(data.Attributes["offsetX"].Value);
            offset.z = DataHelper.ParseFloat(data.Attributes["offsetZ"].Value);

            // The tiles node is a sibling of the scene node, found through its parent.
            XmlNode tilesNode = data.ParentNode.SelectSingleNode("tiles");

            m = XmlHelper.GetAttribute<int>(tilesNode, "m");
            n = XmlHelper.GetAttribute<int>(tilesNode, "n"); 

            #endregion

            this.scale = 2.0f;
        }
        
        private void CreateCameraBoundsForLevel()
        {
			// Margin added on every side of the grid.
			float border = 20.0f;
	        Rect rectCamera = new Rect(0,0,0,0);			

			// Example: with gridPos (4,0,12), m 4, n 6 and scale 2 the rect spans x from -16 to 32
			// and y from -28 to 32; the rect's y axis carries world z.
			rectCamera.xMin = 0 + gridPos.x - border;
			rectCamera.yMin = (-m * this.scale) - border;
			rectCamera.xMax = (0 + (n * this.scale)) + border;
			rectCamera.yMax = 0 + gridPos.z + border;
									
			CameraManager.Instance.CameraBounds = rectCamera;
		}

        public void InstantiateLevel()
        {
            // The same tilt sets the grid's angle, negated, and the plane's y rotation.
            float tilt = 90.0f;
            // set grid into correct place
            GameManager.Instance.Grid.scale = this.scale;
            GameManager.Instance.Grid.angle = -tilt;
			// Example: offset x 3 and z 5, m 4 and scale 2 give gridPos (4, 0, 5 + 6 + 1) = (4, 0,
			// 12).
			gridPos = new Vector3(offset.x + 1, 0, offset.z + ((m-1) * this.scale) + 1);		//center point of FIRST TILE
			GameManager.Instance.Grid.position = gridPos;

            // create environment gameobject
            GameObject environment = new GameObject("level");
            environment.transform.position = Vector3.zero;
            environment.transform.rotation = Quaternion.identity;

            // Plane collider on the grid layer, parented under the level object.
            GameObject gridPlane = new GameObject("gridPlane");
            gridPlane.layer = (int)GameLayers.GridLayer;
            gridPlane.transform.parent = environment.transform;
            gridPlane.transform.localEulerAngles = new Vector3(270, tilt, 0);

            BoxCollider gridPlaneColl = gridPlane.AddComponent<BoxCollider>();
            // With m 4, n 6 and scale 2 the collider measures 8 by 12 by 0.1 before the plane's
            // rotation.
            gridPlaneColl.size = new Vector3(m * this.scale, n * this.scale, 0.1f);
            gridPlaneColl.center = Vector3.zero;

            // Set after parenting, so it is relative to the level object at the origin; with
            // gridPos (4,0,12), m 4 and n 6 it lands at (9,0,9).
            gridPlane.transform.localPosition = new Vector3(gridPos.x - 1 + n, 0, gridPos.z + 1 - m);

			// parse info
			SceneManager.Instance.Info.FromXml(sceneData.ParentNode.SelectSingleNode("Info"));
			
			// load the visual stuffz
			SceneManager.Instance.LoadSceneAsync(sceneData.Attributes["prefab"].Value, LevelLoaded);
		}
		
		/// <summary>
		/// On null setup data a warning is logged, camera bounds are still built, and
		/// SceneContainer is left unchanged.
		/// </summary>
		private void LevelLoaded(LevelSetupData setupData)
		{
			// hide VFX if disabled
			if(setupData != null)
			{
				// VFX is hidden only when setup data exists, the setting is off and a vfx object
				// is assigned.
				if(!SystemSettings.Instance.ShowVFX)
				{
					if(setupData.vfx)
					{
						// prevent vfx particles from spawning
						setupData.vfx.SetActive(false);
					}
				}
			}
			else
			{
				Debug.LW("Setup data NOT found for " + sceneData.Attributes["prefab"].Value);
			}

			CreateCameraBoundsForLevel();

            if (setupData != null)
            {
                SceneManager.Instance.SceneContainer = setupData.transform;
            }
        }

        public static void InitSceneModelData(SHModel model, XmlDocument doc)
        {
            // Expects a level/Model node; each object child is dispatched by its type attribute.
            XmlNode mData = doc.SelectSingleNode("level/Model");

            foreach (XmlNode node in mData.SelectNodes("object"))
            {
                string type = XmlHelper.GetAttribute<string>(node, "type");

                // Door and Bridge are passed over here, and bridges are built by
                // LoadModelObjectsData instead. Ladder and Object take the raw element, the other
                // cases its component node.
                switch (type)
                {
                    case "Zone":
                        CreateZone(model, GetComponentNode(node));
                        break;
                    case "ActionZone":
                        CreateActionZone(model, GetComponentNode(node));
                        break;
                    case "DeployZone":
                        CreateDeployZone(model, GetComponentNode(node));
                        break;
                    case "ExitZone":
                        CreateExitZone(model, GetComponentNode(node));
                        break;
                    case "Trigger":
                        CreateTrigger(model, GetComponentNode(node));
                        break;
                    case "Ladder":
                        Ladder(model, node);
                        break;
                    case "Object":
                        LinkObject(model, node);
                        break;
                    case "Door":
                        break;
                    case "Bridge":
                        break;
                    default:
                        // Unknown types are logged and skipped, so loading continues with the next
                        // object.
                        Debug.LogWarning(6, "There is no constructor code for SceneModelData of type " + type);
                        break;
                }
            }
			
			// create special entity values
			MissionControlManager.Instance.SpecialEntityValuesFromXml(doc.SelectSingleNode("level/SpecialEntityValues"));
		}

        /// <summary>
        /// Handles only Bridge objects, turning each into a state object through CreateStateObject.
        /// </summary>
        public static void LoadModelObjectsData(SHModel model, XmlDocument doc)
        {
            // we need to get all obstruction information before we can load state objects!
            foreach (XmlNode node in doc.SelectNodes("level/Model/object[@type='Bridge']"))
            {
                CreateStateObject(model, node);
            }
        }

        public static void CreateStateObject(SHModel model, XmlNode node)
        {
            XmlNode objData = GetComponentNode(node);

            StateObjectModel stateObject = new StateObjectModel(objData);

            // The object joins the model and sets HasStateObjects before the tile check, so a
            // missing tileId still leaves it in the model but on no tile.
            model.AddLevelObject(stateObject);

            // prevent loading obstruction information if there are no state objects
            model.HasStateObjects = true;             

            // A missing tileId attribute yields -1.
            int tileId = XmlHelper.GetAttribute<int>(objData, "tileId", -1);
            if (tileId == -1)
            {
                Debug.LogError("Tile id is not found for the object " + stateObject.ClientID + ". Resave the mission XML !");
                return;
            }

            // The tile comes from SHModel.Instance, not from the model argument.
            SHTileModel tile = SHModel.Instance.GetTile(tileId);

            // Obstructed tiles are switched only after the object is on its tile.
            tile.AddLevelObject(stateObject);

            // set obstruction information
			stateObject.SwitchObstructedTiles();
        }

        private static void CreateZone(SHModel model, XmlNode objData)
        {
            // Each zone entity is named by its ID attribute and attached under the mission control
            // level before its data is loaded.
            ZoneEntity zone = new ZoneEntity(objData.Attributes["ID"].Value);
            Manager.MissionControlManager.Level.AddChild(zone);
            // load zone data
            zone.FromXml(objData);
                                                                   
            // add zone to the model
            model.Zones.Add(zone);
        }
        
        private static void CreateActionZone(SHModel model, XmlNode objData)
        {
			ActionZoneEntity actionZone = new ActionZoneEntity(objData.Attributes["ID"].Value);
            Manager.MissionControlManager.Level.AddChild(actionZone);
            // load zone data
			actionZone.FromXml(objData);
            // add zone to model
			model.Zones.Add(actionZone);
        }

        private static void CreateDeployZone(SHModel model, XmlNode objData)
        {
			// Deploy zones go into both DeployZones and Zones.
			DeployZoneEntity deployZone = new DeployZoneEntity(objData.Attributes["ID"].Value);
            Manager.MissionControlManager.Level.AddChild(deployZone);
            // load zone data
			deployZone.FromXml(objData);
            // add zone to model
			model.DeployZones.Add(deployZone);
            // !IMPORTANT! This also adds the tiles of this deploy zone to
            // zone list so that they also can be changed by the fading system.
            model.Zones.Add(deployZone);
        }

        private static void CreateExitZone(SHModel model, XmlNode objData)
        {
            ZoneEntity zone = new ZoneEntity(objData.Attributes["ID"].Value);
            Manager.MissionControlManager.Level.AddChild(zone);

            // The setter is hooked before FromXml; it maps 0 to disabled and any other value to
            // enabled, then copies that state into IsExitZone on every tile of the zone.
            var e = zone.GetChild("Enabled") as EntityValue;
            e.CustomValueSet = (sender, value) =>
            {
                if (value == (float)0)
                    zone.Enabled = false;
                else
                    zone.Enabled = true;

                foreach (SHTileModel tile in zone.Tiles)
                    tile.IsExitZone = zone.Enabled;

                return value;
            };

            // load zone data
            zone.FromXml(objData);
            // Writes the loaded Enabled state back into the entity value as 1 or 0.
            e.Value = (zone.Enabled) ? 1 : 0;

            model.Zones.Add(zone);
        }

        private static Trigger CreateTrigger(SHModel model, XmlNode objData)
        {
			string id = objData.Attributes["ID"].Value;
			
            // A plain entity with the trigger's ID carries an "Enabled" child whose getter and
            // setter proxy the trigger's own Enabled flag as 1 or 0.
            Entity ent = new Entity(id);
            Manager.MissionControlManager.Level.AddChild(ent);
            // create trigger
            Trigger trigger = new Trigger(id);
            // Enabled comes from the attribute before FromXml runs.
            trigger.Enabled = XmlHelper.GetAttribute<bool>(objData, "enabled");
            // load trigger
            trigger.FromXml(objData);

            Manager.MissionControlManager.AddTrigger(trigger);

            BoolEntity e = new BoolEntity("Enabled");

            e.CustomValueGet = (sender) => { return (trigger.Enabled) ? 1 : 0; };

            e.CustomValueSet = (sender, value) =>
            {
                if (value == 0)
                    trigger.Enabled = false;
                else
                    trigger.Enabled = true;

                return value;
            };
			
			ent.AddChild(e);
			// Marked serializable after it is attached to the entity.
			e.IsSerializable = true;
                                    
            // The dispatcher in InitSceneModelData discards this return value.
            return trigger;
        }

        public static void LinkObject(SHModel model, XmlNode node)
        {
            // Places the object ID on the given tile through SHModel.Instance.
            string objectId = XmlHelper.GetAttribute<string>(node, "ObjectId");
            int tileId = XmlHelper.GetAttribute<int>(node, "TileId");
            SHModel.Instance.AddObjectOnBoard(tileId, objectId);
        }

        public static void Ladder(SHModel model, XmlNode node)
        {
            SHTileModel fromTile = Manager.SHModel.GetTile(XmlHelper.GetAttribute<int>(node, "tileId"));
            SHTileModel toTile = Manager.SHModel.GetTile(XmlHelper.GetAttribute<int>(node, "connectToTile"));
            LadderDirection direction = XmlHelper.GetAttribute<LadderDirection>(node, "direction");

            // Up links UpTile; every other direction links DownTile.
            if (direction == LadderDirection.Up)
            {
                fromTile.UpTile = toTile;
            }
            else
            {
                fromTile.DownTile = toTile;
            }
        }

        /// <summary>
        /// Returns the component nodes XmlNode from the given node.
        /// Those nodes store data about object properties.
        /// </summary>
        /// <param name="node">Node to check from</param>
        /// <returns>XmlNode if found</returns>
        public static XmlNode GetComponentNode(XmlNode node)
        {
            // Returns the given node itself when the ID is missing or no matching data element
            // exists, so callers may receive the original object element.
            string ID = XmlHelper.GetAttribute<string>(node, "ID", String.Empty);

            if (ID == String.Empty)
            {
                Debug.LogError("GetComponentNode. The ID for object not found: " + node.OuterXml);
                return node;
            }

            string type = XmlHelper.GetAttribute<string>(node, "type", String.Empty);

            // A type missing under both "type" and "Type" only warns; the lookup still proceeds.
            if (type == String.Empty && XmlHelper.GetAttribute<string>(node, "Type", String.Empty) == String.Empty)
            {
                Debug.LW("GetComponentNode. The type for object " + ID + " not found: " + node.OuterXml);
            }

			// The ID is inserted into the XPath as it stands, matching a data element under
			// Scene/SceneAsset/ComponentData.
			XmlNode dataNode = node.OwnerDocument.SelectSingleNode("//level/Scene/SceneAsset/ComponentData/data[@ID='" + ID + "']");

            if (dataNode == null)
            {
                Debug.LogError("GetComponentNode. The data node for object " + ID + " not found: " + node.OuterXml);
                return node;
            }

            // When given, the editor type is copied onto the data node, changing the owning
            // document.
            if (type != String.Empty)
            {
                // set type from editor type
                XmlHelper.SetAttribute(dataNode, "type", type);
            }

            return (XmlNode)dataNode;
        }
    }
}
