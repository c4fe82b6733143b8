/*
 * Plain data shapes for jackpot settings, jackpot requests, per-agent contribution records and
 * three-tier jackpot totals. Field names match JSON keys because Unity's JsonUtility maps fields
 * to keys by exact name, which is why names such as _id and __v are kept.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

using static SocketManager;

[Serializable]
public struct ApiJackpot
{
    public float percentageContributions;
    public float lowLimitAmount;
    public float highLimitAmount;
    public float minDisplayAmount;
    public float minStakeToWin;
    public string gameType;
    public string _id;
    public string jackpotName;
    public float __v;
    public string agentId;
    /// <summary>
    /// Start and end times stay as raw strings; nothing here parses them into dates.
    /// </summary>
    public string endTime;
    public string startTime;
}


public struct JackpotRequest
{
    public string agentId;
    public string gameType;
}
public struct JackpotAgentContributionRequest
{
    public string cashierId;
    public string gameType;
}

[Serializable]
public struct JackpotAgentContribution
{
    public float jackpotContributions;
    public bool active;
    public string _id;
    public string jackpotType;
    public string deviceId;
    public string gameType;
    public string createdAt;
    public string updatedAt;
    public float __v;

}
public struct JackpotData
{
    /// <summary>
    /// One running amount per tier, each paired below with the minimum amount for display of that
    /// tier.
    /// </summary>
    public float bronzeJackpot;
    public float silverJackpot;
    public float goldJackpot;
    public float bronzeMinDisplayAmount;
    public float silverMinDisplayAmount;
    public float goldMinDisplayAmount;
}
