/*
 * Defines a zone from whose tiles a player can take a special action, driven by one Trigger that
 * holds both a condition and an effect. FromXml fills the action settings and the trigger's
 * condition, effect and Lua scripts. ToXml writes them back, with each expression in its own CDATA
 * child element. At runtime CheckCondition evaluates only the trigger's condition and
 * ExecuteAction runs only its effect, so a caller can test and act as separate steps. In this code
 * the trigger gets its expressions only from FromXml.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Xml;
using GarroTix.Core;

namespace EvteLio.MissionControlSystem
{
	[Serializable]
	public class ActionZoneEntity : ZoneEntity
	{
		
		#region fields
		[SerializeField]
		private bool mustHaveVitalObject;
		[SerializeField]
		private bool destroyVitalObjectOnActivation;
		[SerializeField]
		private string actionDescription = "Do something good";
		[SerializeField]
		private int apRequired = 1;
		
		/// <summary>
		/// The constructor replaces this instance with one set to run after an action.
		/// </summary>
		private Trigger executeTrigger = new Trigger();

		#endregion

		public ActionZoneEntity(string id) : base(id) {
			this.executeTrigger = new Trigger();
			this.executeTrigger.WhenToExecute = TriggerType.OnAfterAction;
		}
		public override string Description {
			get { return "ActionZones are a collection of tiles from which player can make special action, like defusing a bomb or repairing computer"; }
		}
		
		#region properties
		public string ActionDescription {
			get {
				return actionDescription;
			}
		}
		
		/// <summary>
		/// Falls back to the raw key when the Localizer has no entry, so an untranslated
		/// description is shown exactly as written.
		/// </summary>
		public string LocalizedActionDesctiption {
			get {
				if (Localizer.ContainsKey(actionDescription))
					return Localizer.GetText(actionDescription);
				else return actionDescription;
			}
		}
		
		public int APRequired {
			get {
				return apRequired;
			}
		}
		
		public bool MustHaveVitalObject {
			get {
				return mustHaveVitalObject;
			}
		}
		
		public bool DestroyVitalObjectOnActivation {
			get {
				return destroyVitalObjectOnActivation;
			}
		}
		#endregion
		
		#region xml serialization
		public override void FromXml(XmlNode node)
		{
			base.FromXml(node);
			
			// The description key comes from the nameKey attribute of an actionDescription child
			// element, matching the layout ToXml writes.
			actionDescription = XmlHelper.GetAttribute<string>(node.SelectSingleNode("actionDescription"), "nameKey");
			// Unlike the flags below, apRequired is read with no default value.
			apRequired = XmlHelper.GetAttribute<int>(node, "apRequired");
			mustHaveVitalObject = XmlHelper.GetAttribute<bool>(node, "mustHaveVitalObject", false);
			destroyVitalObjectOnActivation = XmlHelper.GetAttribute<bool>(node, "destroyVitalObjectOnActivation", false);
			
			// A missing conditionExpression element yields a condition parsed from the literal
			// True.
			XmlNode conditionExpressionNode = node.SelectSingleNode("conditionExpression");
			if (conditionExpressionNode != null) {
				this.executeTrigger.Condition = Trigger.Parse(conditionExpressionNode.InnerText);
			} else {
				this.executeTrigger.Condition = Trigger.Parse("True");
			}
			// executeExpression is required: it has no fallback, and a missing element leaves
			// nothing to read InnerText from.
			this.executeTrigger.Effect = Trigger.Parse(node.SelectSingleNode("executeExpression").InnerText);
			// The Lua nodes are passed on as found, including when either is absent.
			this.executeTrigger.SetLua (node.SelectSingleNode ("luaConditionExpression"), node.SelectSingleNode ("luaExecuteExpression"));
		}
		
		public override XmlNode ToXml(XmlNode node, Vector3 position)
		{
			base.ToXml(node, position);
			
			// The type attribute records which zone subclass wrote this node.
			XmlHelper.SetAttribute(node, "type", "ActionZone");
			
			XmlNode descNode = node.AppendChild(node.OwnerDocument.CreateNode(XmlNodeType.Element, "actionDescription", string.Empty));
			XmlHelper.SetAttribute(descNode, "nameKey", this.actionDescription);
			
			XmlHelper.SetAttribute(node, "apRequired", this.apRequired);
			XmlHelper.SetAttribute(node, "mustHaveVitalObject", this.mustHaveVitalObject);
			XmlHelper.SetAttribute(node, "destroyVitalObjectOnActivation", this.destroyVitalObjectOnActivation);
			
			// Expressions are wrapped in CDATA so that script text containing markup characters
			// such as < or & is stored unescaped.
			var exprNode = node.AppendChild(node.OwnerDocument.CreateNode(XmlNodeType.Element, "executeExpression", string.Empty));
			exprNode.AppendChild(node.OwnerDocument.CreateCDataSection(Trigger.ExpressionArrayToString(this.executeTrigger.Effect)));
			
			exprNode = node.AppendChild(node.OwnerDocument.CreateNode(XmlNodeType.Element, "conditionExpression", string.Empty));
			exprNode.AppendChild(node.OwnerDocument.CreateCDataSection(Trigger.ExpressionArrayToString(this.executeTrigger.Condition)));

			exprNode = node.AppendChild(node.OwnerDocument.CreateNode(XmlNodeType.Element, "luaExecuteExpression", string.Empty));
			exprNode.AppendChild(node.OwnerDocument.CreateCDataSection(this.executeTrigger.LuaEffect));

			exprNode = node.AppendChild(node.OwnerDocument.CreateNode(XmlNodeType.Element, "luaConditionExpression", string.Empty));
			exprNode.AppendChild(node.OwnerDocument.CreateCDataSection(this.executeTrigger.LuaCondition));

			return node;
		}
		#endregion

		#region custom methods
		/// <summary>
		/// Evaluates the condition without running the effect, so it can be used to decide whether
		/// to offer the action.
		/// </summary>
		public bool CheckCondition ()
		{
			return this.executeTrigger.ExecuteConditionOnly();
		}

		/// <summary>
		/// Runs the effect without rechecking the condition, so the caller is expected to call
		/// CheckCondition first.
		/// </summary>
		public void ExecuteAction ()
		{
			this.executeTrigger.ExecuteEffectOnly();
		}
		#endregion
	}
}
