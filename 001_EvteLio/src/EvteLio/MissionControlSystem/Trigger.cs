using System;
using System.Xml;
using EvteLio.Helpers;
using EvteLio.Lua;
using GarroTix.Core;

namespace EvteLio.MissionControlSystem
{

    /// <summary>
    /// Script to make something happen, when something happens
    /// </summary>
    public class Trigger
    {
        /// <summary>
        /// A mission control entity, needes to be there, but can be empty
        /// </summary>
        public IEntity MissionControlEntity;

        /// <summary>
        /// Prio to sort the triggers when the mcm checks for the div condition
        /// </summary>
        public int Priority { get; set; }

        public Trigger()
        {

        }

        public Trigger(string id)
        {
            this.Id = id;
        }

        /// <summary>
        /// When this trigger is to be checked and executed.
        /// </summary>
        public TriggerType WhenToExecute;

        /// <summary>
        /// Names/Identifiers which can be used to activate Triggers
        /// </summary>
        public string Id = string.Empty;

        /// <summary>
        /// Returns a value indicating whether the Trigger is enabled
        /// </summary>
        public bool Enabled = true;

        /// <summary>
        /// The condition of the trigger which has to be fulfilled to fire the effect
        /// </summary>
        public Expression[] Condition = new Expression[0];

        /// <summary>
        /// The effect of the trigger being fired.
        /// </summary>
        public Expression[] Effect = new Expression[0];

        /// <summary>
        /// The lua expression that contains the triggers condition as written in the xml.
        /// </summary>
        private string luaCondition = string.Empty;
        public string LuaCondition { get { return luaCondition; } }

        /// <summary>
        /// The lua expression that contains the triggers effect as written in the xml.
        /// </summary>
        private string luaEffect = string.Empty;
        public string LuaEffect { get { return luaEffect; } }

        /// <summary>
        /// Tests condition and the effect
        /// </summary>
        public void Execute()
        {
            // The effect runs only when every built-in condition is non-zero and, if present, the
            // Lua condition also returns true.
            if (ExecuteConditionOnly())
            {
                ExecuteEffectOnly();
            }
        }

        /// <summary>
        /// Evaluate the trigger condition - don't fire the effect.
        /// </summary>
        public bool ExecuteConditionOnly()
        {
            string debugString = "Checking " + this.WhenToExecute.ToString() + " trigger";

            bool isBetween = true;
            // An empty Condition array leaves isBetween true, so a trigger with no conditions
            // always passes this check.
            for(int i = 0; i < Condition.Length; i++)
            {
                // All condtions have to be true, so that the effect gets applied...
                if (UnityEngine.Mathf.Abs(Condition[i].Value) <= float.Epsilon)
                {
                    isBetween = false;
                    break;
                }
            }

            Debug.LogInfo(DebugSystemChannel.MissionControlSystem, debugString);

            if (string.IsNullOrEmpty(luaCondition) == false)
            {
                // The Lua condition is evaluated only when every built-in condition passed; the
                // && skips it otherwise.
                isBetween = isBetween && GameLuaHandler.Instance.ExecuteCondition(luaCondition);
            }

            return isBetween;
        }

        /// <summary>
        /// Execute the the triggers effect (doesn't check the condition)
        /// </summary>
        public void ExecuteEffectOnly()
        {
            string debugString = "\tExecuting effects:";

            for (int i = 0; i < Effect.Length; i++)
            {
                // Effects run in array order, and all built-in effects run before the Lua effect.
                Effect[i].Execute();
            }

            Debug.LogInfo(DebugSystemChannel.MissionControlSystem, debugString);

            if (string.IsNullOrEmpty(luaEffect) == false)
            {
                // The Lua effect runs only when the text is non-empty, after every built-in
                // effect.
                GameLuaHandler.Instance.ExecuteEffect(luaEffect);
            }
        }

        /// <summary>
        /// Write this trigger to an XmlNode.
        /// </summary>
        /// <param name="node">The XmlNode which is to be filled.</param>
        /// <returns>The XmlNode which was given as paramter but with data written in it.</returns>
        public XmlNode toXml(XmlNode node)
        {
            // These attribute names must match the ones FromXml reads; whenToExecute is required
            // when loading back.
            node.Attributes.Append(node.OwnerDocument.CreateAttribute("whenToExecute")).Value = this.WhenToExecute.ToString();
            node.Attributes.Append(node.OwnerDocument.CreateAttribute("enabled")).Value = this.Enabled.ToString();

            XmlNode child = node.OwnerDocument.CreateElement("condition");
            // Each expression is followed by a semicolon, so Parse can split the text again; the
            // whole text is escaped before it goes into the CDATA section.
            XmlCDataSection data = node.OwnerDocument.CreateCDataSection(
                StringUtil.Escape(Trigger.ExpressionArrayToString(this.Condition))
                );
            child.AppendChild(data);
            node.AppendChild(child);

            child = node.OwnerDocument.CreateElement("luaCondition");
            // Lua text is stored unescaped, and SetLua reads it back through InnerText unchanged.
            data = node.OwnerDocument.CreateCDataSection(this.luaCondition);
            child.AppendChild(data);
            node.AppendChild(child);

            child = node.OwnerDocument.CreateElement("effect");
            data = node.OwnerDocument.CreateCDataSection(
                StringUtil.Escape(Trigger.ExpressionArrayToString(this.Effect))
                );
            child.AppendChild(data);
            node.AppendChild(child);

            child = node.OwnerDocument.CreateElement("luaEffect");
            data = node.OwnerDocument.CreateCDataSection(this.luaEffect);
            child.AppendChild(data);
            node.AppendChild(child);

            // Priority is written as an attribute and read back with a default of 0 when it is
            // missing.
            XmlHelper.SetAttribute(node, "priority", this.Priority);
            return node;
        }


        /// <summary>
        /// Updates this Trigger with the data from the given XmlNode.
        /// </summary>
        /// <param name="data">The XmlNode with the Trigger data.</param>
        public void FromXml(XmlNode data)
        {
            // If no enabled attribute we assume it's true( Like for old savegames )
            if (data.Attributes["enabled"] != null)
            {
                // Boolean.Parse throws on any value other than true or false, ignoring case, so a
                // malformed enabled attribute stops the load.
                this.Enabled = Boolean.Parse(data.Attributes["enabled"].Value);
            }

            XmlNode conditionNode = data.SelectSingleNode("condition");
            if (conditionNode != null)
            {
                this.Condition = Trigger.Parse(StringUtil.Unescape(conditionNode.InnerText));
            }
            else
            {
                // A missing condition element becomes a single "True" expression instead of an
                // empty array.
                this.Condition = Trigger.Parse("True");
            }

            XmlNode effectnode = data.SelectSingleNode("effect");
            if (effectnode != null)
            {
                this.Effect = Trigger.Parse(StringUtil.Unescape(effectnode.InnerText));
            }
            else
            {
                // A missing effect element is also parsed from "True".
                this.Effect = Trigger.Parse("True");
            }

            // Missing Lua elements reset both scripts to empty, so loading into a reused Trigger
            // never keeps old Lua text.
            SetLua(
                data.SelectSingleNode("luaCondition"),
                data.SelectSingleNode("luaEffect"));

            // This attribute is required: a missing attribute throws a NullReferenceException, and
            // an unknown name makes Enum.Parse throw.
            WhenToExecute = (TriggerType)Enum.Parse(typeof(TriggerType), data.Attributes["whenToExecute"].Value);

            Priority = XmlHelper.GetAttribute(data, "priority", 0);
        }

        public void SetLua(XmlNode conditionNode, XmlNode expressionNode)
        {
            if (conditionNode != null)
            {
                this.luaCondition = conditionNode.InnerText;
            }
            else
            {
                this.luaCondition = string.Empty;
            }

            if (expressionNode != null)
            {
                this.luaEffect = expressionNode.InnerText;
            }
            else
            {
                this.luaEffect = string.Empty;
            }
        }


        /// <summary>
        /// Helper method, to turn Expression array to string
        /// </summary>
        /// <param name="expressions">Expressions array</param>
        /// <returns>A string of the expression</returns>
        public static string ExpressionArrayToString(Expression[] expressions)
        {
            string retVal = string.Empty;
            for (int i = 0; i < expressions.Length; i++)
            {
                // Every expression, the last included, ends with ";", e.g. two expressions give
                // "A;B;"; an empty array gives an empty string.
                retVal += expressions[i].ToString() + ";";
            }
            return retVal;
        }

        /// <summary>
        /// Parse a list of expressions
        /// </summary>
        /// <param name="expressions">Semicolon seperated list of expressions</param>
        /// <returns>Array of expressions</returns>
        public static Expression[] Parse(string expressions)
        {
            expressions = expressions.Trim();

            // RemoveEmptyEntries drops empty pieces, so "A;;B;" gives two expressions.
            string[] raw = expressions.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            Expression[] ret = new Expression[raw.Length];

            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = raw[i].Trim();

                // A piece that is only whitespace, such as "A; ;B", is not removed by the split
                // and becomes a "True" expression here.
                if (raw[i] != string.Empty)
                {
                    ret[i] = Expression.Parse(raw[i].Trim());
                }
                else
                {
                    ret[i] = Expression.Parse("True");
                }
            }

            return ret;
        }
    }
}
