/*
 * Runs a text command when the action executes. Text that starts with "lua:" goes to the game's
 * Lua handler; any other text is parsed as an Expression and executed, with the result or the
 * error logged. In both cases an ActionOKEvent is then queued on the combat resolver's result
 * events.
 */
using UnityEngine;
using System;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using EvteLio.MissionControlSystem;
using EvteLio.Lua;

using System.Runtime.Serialization;


namespace Game.Model.Actions
{
    [Serializable()]
    public class ExecuteExpressionAction : BaseAction
    {
        protected ExecuteExpressionAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// The acting player's Id is read from the turn controller when the action is built, not
        /// when it runs. Trimming lets text with leading spaces still match the "lua:" prefix test.
        /// </summary>
        public ExecuteExpressionAction(string text) : base(SHTurnController.Instance.GetCurrentPlayer().Id) 
        {
            ExpressionText = text.Trim();
        }

        public string ExpressionText 
        {
            get;
            private set;
        }

        public override void Execute()
        {
            if (ExpressionText.StartsWith("lua:"))
            {
                // Replace removes the marker wherever it appears in the text, not only at the
                // start.
                string luaCode = ExpressionText.Replace("lua:", String.Empty);
                Debug.L("Executing Lua expression: " + luaCode);
                GameLuaHandler.Instance.ExecuteEffect(luaCode);
            }
            else
            {
                Expression expr = Expression.Parse(ExpressionText);

                try
                {
                    Debug.L("Executing: " + ExpressionText + "\n");
                    Debug.L("Executed with result: " + expr.Execute());
                }
                catch (Exception e)
                {
                    Debug.LogError("Execute: " + ExpressionText + "\nExecution error! No such command or expression.\n\n" +
                        e.Message + "\n\n" + e.StackTrace);
                }
            }

            Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
        }
    }
}
