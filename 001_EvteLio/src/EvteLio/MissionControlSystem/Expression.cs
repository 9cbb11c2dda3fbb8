/*
 * Arithmetic and comparison expression stored as parallel lists of operands and the operator
 * before each one. Parse turns text into operands: numbers, entity path references, or nested
 * Expressions for parenthesised parts. During evaluation, multiply and divide bind first and add
 * and subtract next. Comparisons and '=' come last, with everything after them as the right side.
 * '=' writes the result into the operand before it, so "a=5" sets the referenced entity.
 */
namespace EvteLio.MissionControlSystem
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class Expression : IExpressionValue
	{
				
		/// <summary>
		/// operators[i] precedes values[i]. The first operator plays no part in evaluation or
		/// ToString.
		/// </summary>
		private List<IExpressionValue> values = new List<IExpressionValue>();
		private List<Operator> operators = new List<Operator>();
		
		public Expression() {}

		#region Expression Parser

		private static readonly char[] operatorChars = new char[] { '+', '-', '/', '*', '=', '<', '>', '!'};
		private static readonly char[] parentheses = new char[] { '(', ')'};

		public static Expression Parse(string expressionString)
		{
			if (expressionString == null || expressionString == string.Empty)
				return null;
			
			expressionString = expressionString.Replace(" ", string.Empty); // remove whitespaces

			// The loop needs an operator before the first operand, so "(2+8)/2" becomes
			// "+(2+8)/2". Text that already starts with '=', '!' or '+' is left unchanged.
			if (expressionString.IndexOfAny(new char[] { '=', '!', '+' }) != 0)
			{
				expressionString = "+" + expressionString;
			}

			Expression e = new Expression();
			int startIndex = 0;
			int endIndex = 0;
			int cursor = 0;
		    while (cursor < expressionString.Length)
			{
				string opString = string.Empty;
				startIndex = getNextOp(expressionString, cursor, out opString);
				endIndex = startIndex + opString.Length;
				string arrangedString = string.Empty;
				// A '(' right after the operator takes everything up to its matching ')' as one
				// operand. That operand is parsed again without its outer parentheses.
				if (expressionString[endIndex] == '(')
				{
					cursor = findEndParentheses(expressionString, endIndex) + 1;
					arrangedString = expressionString.Substring(endIndex, cursor - endIndex);
				}
				else
				{
					string nextOpString;
					// The search begins one character past the operand's start, so a sign there
					// stays with the number: "+-5" gives operator '+' and operand "-5".
					cursor = getNextOp(expressionString, endIndex + 1, out nextOpString);
					if (nextOpString == string.Empty) {
						arrangedString = expressionString.Substring(endIndex);
						cursor = expressionString.Length;
					}
					else
						arrangedString = expressionString.Substring(endIndex, (cursor - endIndex));
				}
				
				IExpressionValue val;
				if (arrangedString[0] == '(') {
					arrangedString = arrangedString.Substring(1, arrangedString.Length - 2);
					val = Parse(arrangedString);
				}
				else {
					float floatVal;
					// Text that is not an invariant-culture number becomes an entity path
					// reference, resolved only during evaluation.
					if (float.TryParse(arrangedString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out floatVal)) {
						val = new ExpressionValue();
						val.Value = floatVal;
					}
					else {
						val = new EntityValueReference() { Path = arrangedString };
					}
				}
				
				e.Append(val, OperatorStringToOperator(opString));
				
				startIndex = cursor;
			}
			
			return e;
		}
		
		

		private static int getNextOp(string expr, int cursor, out string opStr)
		{
			int nextIndex = expr.IndexOfAny(operatorChars, cursor);
			
			opStr = string.Empty;
			if (nextIndex > -1) {
				opStr = string.Empty + expr[nextIndex];
				if (nextIndex + 1 < expr.Length && expr[nextIndex + 1] == '=') {
					opStr += '=';
				}
			}
			
			return nextIndex;
		}
		
		private static int findEndParentheses(string str, int start)
		{
			// Nested pairs are skipped by finding their own close first. Example: for "((1))" from
			// 0, the inner pair closes at 3 and the result is 4. Parentheses must be balanced.
			int p = str.IndexOfAny(parentheses, start + 1);
			if (str[p] == '(')
			{
				p = findEndParentheses(str, p);
				p = findEndParentheses(str, p);
			}
			
			return p;
		}
		
		#endregion
		
		#region Variables, Functions

		public float Value
		{
			get
			{
				int index = 0;
				float value = calc(ref index);
				return value;
			}
			set
			{
				// Drops the parsed terms and keeps one constant, so later reads return that
				// number.
				values = new List<IExpressionValue>();
				operators = new List<Operator>();
				ExpressionValue val = new ExpressionValue();
				val.Value = value;
				Append(val, Operator.Equal);
			}
		}
		
		public float Execute()
		{
			int index = 0;
			float value = calc(ref index);
			return value;
		}

		#endregion

		#region Expression Output

		public override string ToString()
		{
			string str = string.Empty;

			// expressionın yazı olarak yazılması için.
			for (int i = 0; i < values.Count; i++)
			{
				// her işleç eklenişinde, terimleri birleştirmektense, en sonunda birleştiriyorum.
				// buradaki amaç ilk eklenen terimden önce bir işlecin ilk konmamış olmasıdır.
				if (i > 0)
					str += OperatorToString(operators[i]);
				
				if (values[i] is Expression)
					str += "(" + values[i].ToString() + ")";
				else
					str += values[i].ToString();
			}

			return str;
		}
		
		#endregion
		
		public void Append(IExpressionValue value, Operator op)
		{
			values.Add(value);
			operators.Add(op);
		}

		public void Insert(int index, IExpressionValue value, Operator op)
		{
			values.Insert(index, value);
			operators.Insert(index, op);
		}

		public IExpressionValue[] GetValues()
		{
			return values.ToArray();
		}

		public Operator[] GetOperators()
		{
			return operators.ToArray();
		}

		#region Calculation

		/// <summary>
		/// Folds terms left to right from index and leaves index at values.Count. Example
		/// "a+1&lt;b+2": the terms a and 1 give a+1. At '&lt;', a nested calc evaluates "b+2", and
		/// Calculate compares the two sides.
		/// </summary>
		private float calc(ref int index)
		{
			float value = getNextValue(ref index, true);
			
			while (index < values.Count) {
				int i = index;
				float nextValue = getNextValue(ref index);
				if (operators[i] == Operator.Equal)
				{
					// For a number operand this overwrites the stored constant; for a reference it
					// sets the entity.
					values[i - 1].Value = nextValue;
					value = nextValue;
				}
				else
				{
					value = Expression.Calculate(value, operators[i], nextValue);
				}
			}
			
			return value;
		}

		private float getNextValue(ref int index)
		{
			return getNextValue(ref index, false);
		}

		/// <summary>
		/// Returns one operand plus any run of '*' and '/' after it. A comparison or '=' before a
		/// non-first operand hands the rest to calc. Example "(2+8)/2": the first operand is 10,
		/// the '/' run gives 5, and index ends at 2.
		/// </summary>
		private float getNextValue(ref int index, bool first)
		{
			float value = values[index].Value;
			if (index + 1 == values.Count) {
				index += 1;
				return value;
			}
			
			if (operatorType(operators[index]) == 2 && !first)
			{
				value = calc(ref index);
				return value;
			}

			index += 1;
			int nextOpType = operatorType(operators[index]);
			if (nextOpType == 1)
			{
				while (nextOpType == 1)
				{
					value = Expression.Calculate(value, operators[index], values[index].Value);
					++index;
					if (index == values.Count) break;
					nextOpType = operatorType(operators[index]);
				}
			}

			return value;
		}

		/// <summary>
		/// 0 means add and subtract, 1 means multiply and divide, and 2 covers comparisons, '=' and
		/// None.
		/// </summary>
		private int operatorType(Operator op)
		{
			switch (op)
			{
				case Operator.Add:
				case Operator.Subtract:
					return 0;
				case Operator.Multiply:
				case Operator.Divide:
					return 1;
			}
			return 2;
		}
		
		#endregion
		
		#region Method Provider

		public static float Calculate(float firstValue, Operator operatorType, float secondValue)
		{
			switch (operatorType)
			{
				case Operator.Add: firstValue += secondValue; break;
				case Operator.Subtract: firstValue -= secondValue; break;
				case Operator.Divide: firstValue /= secondValue; break;
				case Operator.Multiply: firstValue *= secondValue; break;
				case Operator.LessThan: if (firstValue < secondValue) return 1f; else return 0f;
				case Operator.GreaterThan: if (firstValue > secondValue) return 1f; else return 0f;
				case Operator.Equal: firstValue = secondValue; break;
				// Equality tests use Mathf.Approximately. Comparisons return 1 or 0, so their
				// results can be used in further arithmetic.
				case Operator.EqualTest: if (Mathf.Approximately(firstValue, secondValue)) return 1f; else return 0f;
				case Operator.NotEqual: if (Mathf.Approximately(firstValue, secondValue)) return 0f; else return 1f;
				default: break;
			}
			return firstValue;
		}

		public static string OperatorToString(Operator op)
		{
			switch (op)
			{
				case Operator.Add: return "+";
				case Operator.Subtract: return "-";
				case Operator.Multiply: return "*";
				case Operator.Divide: return "/";
				case Operator.LessThan: return "<";
				case Operator.GreaterThan: return ">";
				case Operator.Equal: return "=";
				case Operator.EqualTest: return "==";
				case Operator.NotEqual: return "!=";
				default: return string.Empty;
			}
		}

		public static Operator OperatorStringToOperator(string op)
		{
			switch (op)
			{
				case "+": return Operator.Add;
				case "-": return Operator.Subtract;
				case "*": return Operator.Multiply;
				case "/": return Operator.Divide;
				case "<": return Operator.LessThan;
				case ">": return Operator.GreaterThan;
				case "=": return Operator.Equal;
				case "==": return Operator.EqualTest;
				case "!=": return Operator.NotEqual;
				default: return Operator.None;
			}
		}

		#endregion
	}
}
