/*
 * Fetches the agent's jackpot contributions from the cashier service and shows bronze, silver and
 * gold in three JackpotUI rows created under this transform. GetJackpot awaits
 * GetJackpotContribution, which POSTs the cashier id and game type and polls each frame until
 * done, then passes the three values to UpdateJackpots.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.Networking;

public class JackpotManager : MonoBehaviour
{
    public static string JackpotContributionApi { get; } = (Environment.GetEnvironmentVariable("CASHIER_SERVICE") ?? "https://cashier-service.example") + "/cashier/v1/game/jackpot/agentContribution2";
    public static string JackpotApi { get; } = (Environment.GetEnvironmentVariable("CASHIER_SERVICE") ?? "https://cashier-service.example") + "/cashier/v1/game/jackpot";

    [SerializeField] private GameObject _jackpotPrefab;

    [SerializeField] private Color[] _colors;

    private List<JackpotUI> _jackpots = new List<JackpotUI>();

    private void UpdateJackpots(float[] value, float[] min)
    {
        // Creates only the missing rows, so repeated updates reuse the same three. The colour
        // comes from the loop counter, and rows past the end of _colors keep the prefab colours.
        var total = 3 - _jackpots.Count;
        for (int i = 0; i < total; i++)
        {
            JackpotUI jackpot = Instantiate(_jackpotPrefab, transform).GetComponent<JackpotUI>();
            jackpot.Label.color = i < _colors.Length ? _colors[i] : jackpot.Label.color;
            jackpot.Amount.color = i < _colors.Length ? _colors[i] : jackpot.Amount.color;
            _jackpots.Add(jackpot);
        }

        // Each displayed value is the larger of value and min. GetJackpot passes all-zero
        // minimums, so -5 shows as 0.00.
        _jackpots[0].SetDetails("Bronze Jackpot", value[0] < min[0] ? min[0] : value[0]);
        _jackpots[1].SetDetails("Silver Jackpot", value[1] < min[1] ? min[1] : value[1]);
        _jackpots[2].SetDetails("Gold Jackpot", value[2] < min[2] ? min[2] : value[2]);
    }

    public static async Task<List<JackpotAgentContribution>> GetJackpotContribution()
    {
        // With no logged-in user id it returns null, which GetJackpot treats as nothing to show.
        // The id is set by LoginManager.
        if (string.IsNullOrEmpty(GameManager.UserData.Id))
        {
            return null;
        }

        JackpotAgentContributionRequest body = new JackpotAgentContributionRequest
        {
            cashierId = GameManager.UserData.Id,
            gameType = GameManager.GameType
        };
        using UnityWebRequest request = SocketManager.CreateRequest(JackpotContributionApi, JsonUtility.ToJson(body), "POST");
        // The send is not awaited. The loop below yields until isDone is true.
        request.SendWebRequest();

        while (!request.isDone)
        {
            await Task.Yield();
        }

        List<JackpotAgentContribution> contributions = new List<JackpotAgentContribution>();
        try
        {
            // A parse failure is only logged. The method then returns the empty list created
            // above, not null.
            contributions = Wrapper<JackpotAgentContribution>.DeserializeRawJsonList(request.downloadHandler.text);
        }
        catch (Exception exception)
        {
            Debug.LogWarning("Jackpot Agent Contribution failed" + exception);
        }

        return contributions;
    }

    public async void GetJackpot()
    {
        List<JackpotAgentContribution> jackpots = await GetJackpotContribution();

        if (jackpots == null)
        {
            return;
        }

        float[] values = new float[]
        {
            jackpots.Find(x => x.jackpotType.ToLower() == "bronze").jackpotContributions,
            jackpots.Find(x => x.jackpotType.ToLower() == "silver").jackpotContributions,
            jackpots.Find(x => x.jackpotType.ToLower() == "gold").jackpotContributions
        };
        // Three zero minimums, so no tier is shown below 0.
        UpdateJackpots(values, new float[3]);
    }
}
