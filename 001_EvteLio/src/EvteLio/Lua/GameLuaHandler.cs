using System;
using EvteLio.MissionControlSystem;
using MoonSharp.Interpreter;

namespace EvteLio.Lua
{
	/// <summary>
	/// Runs the Lua conditions and effects of mission triggers and the "lua:" expressions. All
	/// scripts share one sandboxed Lua state, so a global set by one script is seen by the next.
	/// Scripts reach the mission control entities through three functions:
	/// GetValue("SpaceMarines.InPlayCount"), SetValue("Var1", 2) and Expression("Var1+1").
	/// </summary>
	public class GameLuaHandler
	{
		private static GameLuaHandler instance;

		public static GameLuaHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameLuaHandler();
				}
				return instance;
			}
		}

		private readonly Script script;

		private GameLuaHandler()
		{
			script = new Script(CoreModules.Preset_SoftSandbox);
			script.Globals["GetValue"] = (Func<string, float>)GetValue;
			script.Globals["SetValue"] = (Action<string, float>)SetValue;
			script.Globals["Expression"] = (Func<string, float>)RunExpression;
		}

		/// <summary>
		/// The condition is either a Lua expression ("GetValue('Var1') > 2") or a chunk that
		/// returns its result. A number counts as true when it is not 0, like a mission expression;
		/// any other value by Lua's rules (only nil and false are false). A failing script is
		/// logged and counts as false.
		/// </summary>
		public bool ExecuteCondition(string luaCode)
		{
			try
			{
				DynValue result;
				try
				{
					result = script.DoString("return " + luaCode);
				}
				catch (SyntaxErrorException)
				{
					// Not a single expression: run it as a chunk with its own return.
					result = script.DoString(luaCode);
				}

				if (result.Type == DataType.Number)
				{
					return result.Number != 0;
				}
				return result.CastToBool();
			}
			catch (InterpreterException e)
			{
				Debug.LogError("Lua condition failed: " + luaCode + "\n" + e.DecoratedMessage);
				return false;
			}
		}

		/// <summary>
		/// Runs the chunk; a failing script is logged.
		/// </summary>
		public void ExecuteEffect(string luaCode)
		{
			try
			{
				script.DoString(luaCode);
			}
			catch (InterpreterException e)
			{
				Debug.LogError("Lua effect failed: " + luaCode + "\n" + e.DecoratedMessage);
			}
		}

		private static IEntityValue GetEntityValue(string path)
		{
			IEntityValue entity = MissionControlManager.Instance.GetEntity(path) as IEntityValue;
			if (entity == null)
			{
				throw new ScriptRuntimeException("No mission control value at " + path);
			}
			return entity;
		}

		private static float GetValue(string path)
		{
			return GetEntityValue(path).Value;
		}

		private static void SetValue(string path, float value)
		{
			GetEntityValue(path).Value = value;
		}

		private static float RunExpression(string text)
		{
			return EvteLio.MissionControlSystem.Expression.Parse(text).Execute();
		}
	}
}
