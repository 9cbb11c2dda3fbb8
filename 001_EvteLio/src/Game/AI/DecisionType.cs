/*
 * AI decision kinds: either Action or NextPlayer.
 */
using System;

namespace Game.AI
{
	public enum DecisionType {
		Action,
		NextPlayer
	}
}
