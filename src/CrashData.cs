/*
 * Payload of one crash round update, decoded from the socket "crash" event, plus the Jackpot
 * record decoded from "drop-jackpot".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using static SocketManager;

[Serializable]
public struct CrashData
{
    public int timerCountdown;
    public int timerCountdownValue;
    public bool canPlaceBet;
    public float currentOdds;
    public float generatedOdds;
    public float roundWaitTime;
    public float roundWaitTimeValue;
    public List<RoundBet> roundBets;
    public List<RoundBet> allBets;
    public float[] pastOdds;
    public string roundId;
    public string referenceId;
    public string[] roundIds;
    public float rtp;
    public float randomRound;
    public float gameState;
    public int connectedUsers;

}
public struct Jackpot
{
    /// <summary>
    /// Identifies the winning ticket; GameManager.DropJackpot receives the whole record.
    /// </summary>
    public string ticketId;
    public float jackpotAmount;
    public string jackpotType;
}
