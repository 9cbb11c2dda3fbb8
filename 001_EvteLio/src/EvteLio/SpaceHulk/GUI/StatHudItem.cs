/*
 * Hosts one HUD stat entry: an icon sprite plus title and text identifiers. It can route the
 * MenuButton's hover and leave events to a named function on a target object.
 */
using EvteLio.SpaceHulk.View;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
		public class StatHudItem : MonoBehaviour
		{
				[SerializeField]
				UISprite statIcon;

				public string TitleId {
						get;
						set;
				}

				public string TextId {
						get;
						set;
				}

				public MenuButton Menubutton {
						get {
								// Looks the component up on every access, and each use in
								// SetEvents repeats the lookup.
								return GetComponent<MenuButton> ();
						}
				}

				public void SetStat (string spriteName, string titleId, string textId)
				{
						statIcon.spriteName = spriteName;
						TitleId = titleId;
						TextId = textId;
				}


				/// <summary>
				/// Sender is this item's GameObject, so a handler can tell which stat fired. The
				/// function names are stored as plain strings.
				/// </summary>
				public void SetEvents (GameObject target, string hoverFunction, string leaveFunction)
				{
						Menubutton.onHoverEventHandler.Target = target;
						Menubutton.onHoverEventHandler.Sender = this.gameObject;
						Menubutton.onHoverEventHandler.FunctionName = hoverFunction;
						
						Menubutton.onLeaveEventHandler.Target = target;
						Menubutton.onLeaveEventHandler.Sender = this.gameObject;
						Menubutton.onLeaveEventHandler.FunctionName = leaveFunction;
				}
		}
}
