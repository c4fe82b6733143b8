/*
 * Serializable struct for one bet on a round; its amounts, odd and identifiers are all strings.
 */
using System;
using System.Runtime.CompilerServices;

[Serializable]
public struct RoundBet
{
	public string ticketId;

	public string amountPlaced;

	public string cashoutAmount;

	public string roundId;

	public string selectedOdd;

	public string id;
}
