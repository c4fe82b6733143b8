/*
 * Turns each CrashData snapshot passed to OnCrashData into one of three round states and raises
 * static events for the HUD. On each state change it drives the airplane, trajectory, graph
 * scrollers and jackpot fetch. It keeps the round's bets in two parallel lists, betActivity for
 * data and activityBars for their UI rows, and reuses hidden rows from a pool. It rebuilds a
 * ten-bucket histogram of chosen multipliers and resolves rows as wins when the multiplier reaches
 * their target, or as losses at the crash. Awake sets a static Instance and a quit cancellation
 * token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using TMPro;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A plain bet record. The public parameterless constructor marked JsonConstructor lets
/// Newtonsoft.Json build it and fill the public fields.
/// </summary>
[Serializable]
public class BetData
{
    public string ticketNumber;
    public string id;
    public float multiplier;
    public float win;
    public float stake;

    [JsonConstructor]
    public BetData()
    {
    }
}

public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    [SerializeField]
    private Airplane airplane;

    [SerializeField]
    private GainsTrajectory trajectory;

    [SerializeField]
    private GraphCoord vertGraphCoord;

    [SerializeField]
    private GraphCoord horzGraphCoord;

    public static string GameType { get; } = "aviata";

    [SerializeField]
    private JackpotManager jackpotManager;

    [SerializeField]
    private ChuteManager chuteManager;

    public int[] frequencies;

    public Image countDownFiller;

    public bool deployedShutes = false;

    public bool isLoadingScene = false;
    public bool shouldBackgroundScroll = false;

    public GameObject potraitBlockScreen;

    public GameObject ActivityContent;
    public GameObject betActivityPrefab;

    public GameObject parachutePrefab;
    public Transform parachuteSpawn;
    
    public TextMeshProUGUI loadingScreenStatusText;

    public BackgroundHighlight backHighlight;

    public Image[] OddFrequencies;

    public TextMeshProUGUI[] OddsHistory;
    
    /// <summary>
    /// Index i here pairs with index i in activityBars. Cashout and ShowLosingBets rely on both
    /// lists growing and clearing together.
    /// </summary>
    public List<BetData> betActivity;
    public List<ActivityBar> activityBars;
    /// <summary>
    /// Holds hidden rows returned by ResetBetActivity; a row is taken from the front before any new
    /// one is instantiated.
    /// </summary>
    private List<ActivityBar> activityBarPool;

    /// <summary>
    /// Keys of bets already shown this round, each ticket id followed by bet id, used to skip
    /// repeats across snapshots.
    /// </summary>
    public List<string> ticketIds;

    public enum States
    {
        Running,
        Flying,
        Crashed
    }

    public string roundId;

    public static event Action<States> OnGameStateChanged;
    public static event Action<float> OnMultiplierUpdate;
    public static event Action<float, float, States> OnTimerChanged;
    public static event Action<Jackpot> OnJackpotDrop;
    public static GameManager Instance
    {
        get => _instance;
        private set => _instance = value;
    }

    /// <summary>
    /// Starts as Running, the enum's zero value, so a first snapshot that is also Running raises no
    /// state event.
    /// </summary>
    public States State { get; private set; }
    public CrashData CrashData { get; private set; }

    public static string Id;

    public static User UserData;

    /// <summary>
    /// Stays CancellationToken.None until Awake creates the source, and is cancelled when the
    /// application quits.
    /// </summary>
    public static CancellationToken OnQuitCancellationToken { get; private set; } = CancellationToken.None;
    private CancellationTokenSource OnQuitCancellationSource;

    public void DropJackpot(Jackpot jackpot)
    {
        Debug.Log(
            $"jackpot win: {jackpot.jackpotAmount}player id: {jackpot.ticketId}jackpot type: {jackpot.jackpotType}");

        // The jackpot is logged, then the event raised; with no subscribers nothing else happens.
        OnJackpotDrop?.Invoke(jackpot);
    }

    private void Awake()
    {
        // Each Awake overwrites Instance, so the most recent GameManager to wake is the one other
        // scripts see.
        Instance = this;

        OnQuitCancellationSource = new CancellationTokenSource();
        OnQuitCancellationToken = OnQuitCancellationSource.Token;
    }

    private void OnEnable()
    {
        OnGameStateChanged += OnStateChanged;
    }

    private void OnDisable()
    {
        OnGameStateChanged -= OnStateChanged;
    }

    private void OnApplicationQuit()
    {
        OnQuitCancellationSource?.Cancel();
        // The token stays cancelled after its source is disposed, so code checking it later still
        // sees cancellation.
        OnQuitCancellationSource.Dispose();
    }

    private void Start()
    {
        // Checked once at start: a screen taller than it is wide shows the portrait block screen.
        if (Screen.height > Screen.width)
        {
            potraitBlockScreen.SetActive(true);
        }
        else
        {
            potraitBlockScreen.SetActive(false);
        }

        // Ten buckets match the ten ranges counted in PopulateBetActivity; OddFrequencies needs at
        // least that many images.
        frequencies = new int[10];

        foreach (var image in OddFrequencies)
        {
            image.fillAmount = 0f;
        }

        isLoadingScene = false;

        jackpotManager.GetJackpot();
        
        Resolutions.LoadResolutionSettings(ResolutionSettings.FullScreenKey);
    }

    private void Update()
    {
    }

    public void OnCrashData(CrashData crashData)
    {
        // Stored before any state change, so handlers of OnGameStateChanged can read this snapshot
        // through Instance.CrashData.
        this.CrashData = crashData;

        PopulateOddHistory(crashData.pastOdds);
        PopulateBetActivity(crashData.roundBets);

        roundId = crashData.roundId;

        // canPlaceBet takes priority over the odds. Otherwise current 1.8 against generated 2.5
        // means Flying, and current 2.5 against 2.5 means Crashed.
        if (crashData.canPlaceBet)
        {
            ChangeGameState(States.Running);
        }
        else if (crashData.currentOdds < crashData.generatedOdds)
        {
            ChangeGameState(States.Flying);
        }
        else if (crashData.currentOdds >= crashData.generatedOdds)
        {
            ChangeGameState(States.Crashed);
        }

        // Per-state updates go out on every snapshot, not only on transitions, so the countdown
        // and multiplier keep moving.
        if (State == States.Running)
        {
            OnTimerChanged?.Invoke(crashData.timerCountdown, crashData.timerCountdownValue, State);
        }
        else if (State == States.Flying)
        {
            OnMultiplierUpdate?.Invoke(crashData.currentOdds);
            // Bets whose target the live multiplier has reached are resolved as wins during the
            // flight.
            Cashout(crashData.currentOdds);
        }
        else if (State == States.Crashed)
        {
            // In the crash state the timer events carry the wait before the next round, and the
            // multiplier stays at the generated odds.
            OnTimerChanged?.Invoke(crashData.roundWaitTime, crashData.roundWaitTimeValue, State);
            OnMultiplierUpdate?.Invoke(crashData.generatedOdds);
        }
    }

    private void ChangeGameState(States newState)
    {
        if (newState == State)
            return;

        // Listeners run before State is assigned, so during the event Instance.State still holds
        // the previous state.
        OnGameStateChanged?.Invoke(newState);
        State = newState;
    }

    private void OnStateChanged(States state)
    {
        switch (state)
        {
            case States.Running:
                ResetGame();
                break;
            case States.Flying:
                StartGame();
                break;
            case States.Crashed:
                OnCrash();

                // Cashing out at the final odds first lets bets whose target was reached by the
                // crash point count as wins before the rest are marked lost.
                Cashout(CrashData.generatedOdds);
                ShowLosingBets();
               
                break;
        }
    }

    public void PopulateOddHistory(float[] pastOdds)
    {
        // Fills only as many entries as the shorter of the two arrays.
        for (var i = 0; i < pastOdds.Length && i < OddsHistory.Length; i++)
        {
            OddsHistory[i].text = pastOdds[i].ToString("0.00") + "x";
            OddsHistory[i].color = backHighlight.GetColor(pastOdds[i]);
            
            // Each written entry's parent moves to the front in turn, so the last odds written end
            // up first.
            OddsHistory[i].transform.parent.SetAsFirstSibling();
        }
    }

    public void PopulateBetActivity(List<RoundBet> data)
    {
        if (betActivity == null)
            betActivity = new List<BetData>();

        if (activityBars == null)
            activityBars = new List<ActivityBar>();

        if (ticketIds == null)
            ticketIds = new List<string>();

        if (activityBarPool == null)
            activityBarPool = new List<ActivityBar>();

        for (int i = 0; i < data.Count; i++)
        {
            // Bets for another round are logged and skipped.
            if (data[i].roundId != roundId)
            {
                Debug.Log("id mismatch, Data.roundId: " + data[i].roundId + ",  roundId: " + roundId);
                continue;
            }

            var bet = data[i];
            // A duplicate key means the bet already has a row, so snapshots repeating the same
            // bets add nothing.
            if (ticketIds.Contains(bet.ticketId + bet.id))
                continue;
            
            

            ticketIds.Add(bet.ticketId + bet.id);
            
            
            // Invariant culture parses "2.50" as 2.5 on any locale; a non-numeric string throws
            // FormatException.
            var newData = new BetData()
            {
                stake = float.Parse(bet.amountPlaced, CultureInfo.InvariantCulture),
                multiplier = float.Parse(bet.selectedOdd, CultureInfo.InvariantCulture),
                ticketNumber = bet.ticketId,
                id = bet.id
            };

            betActivity.Add(newData);

            ActivityBar activityBar = null;

            if (activityBarPool.Count > 0)
            {
                activityBar = activityBarPool[0];
                activityBarPool.RemoveAt(0);
                activityBar.gameObject.SetActive(true);
            }
            else
            {
                activityBar = Instantiate(betActivityPrefab, ActivityContent.transform).GetComponent<ActivityBar>();
            }

            // The newest row goes to the top of the list.
            activityBar.gameObject.transform.SetAsFirstSibling();

            activityBar.ticketNumber.text = newData.ticketNumber + " (" + newData.id + ")";
            activityBar.stake.text = newData.stake.ToString(CultureInfo.InvariantCulture);
            activityBar.multiplier.text = newData.multiplier.ToString("f2", CultureInfo.InvariantCulture) + "x";
            // Win stays "-" until Cashout or ShowLosingBets resolves the row. The flag and
            // indicator are reset because pooled rows keep their last values.
            activityBar.win.text = "-";

            activityBar.resolved = false;
            activityBar.indicator.gameObject.SetActive(false);

            activityBars.Add(activityBar);
            // The histogram is rebuilt from all bets each time a bet is added.
            Array.Clear(frequencies, 0, frequencies.Length);
            foreach (var item in betActivity)
            {
                // Upper bounds are inclusive, so 2.0 counts in bucket 1 and 2.5 in bucket 2.
                if (item.multiplier <= 1.5f)
                {
                    frequencies[0]++;
                    continue;
                }
                else if (item.multiplier > 1.5f && item.multiplier <= 2f)
                {
                    frequencies[1]++;
                    continue;
                }
                else if (item.multiplier > 2f && item.multiplier <= 3f)
                {
                    frequencies[2]++;
                    continue;
                }
                else if (item.multiplier > 3f && item.multiplier <= 4f)
                {
                    frequencies[3]++;
                    continue;
                }
                else if (item.multiplier > 4f && item.multiplier <= 5f)
                {
                    frequencies[4]++;
                    continue;
                }
                else if (item.multiplier > 5f && item.multiplier <= 7f)
                {
                    frequencies[5]++;
                    continue;
                }
                else if (item.multiplier > 7f && item.multiplier <= 10f)
                {
                    frequencies[6]++;
                    continue;
                }
                else if (item.multiplier > 10f && item.multiplier <= 15f)
                {
                    frequencies[7]++;
                    continue;
                }
                else if (item.multiplier > 15f && item.multiplier <= 20f)
                {
                    frequencies[8]++;
                    continue;
                }
                else if (item.multiplier > 20f)
                {
                    frequencies[9]++;
                    continue;
                }
               
            }

            for (int x = 0; x < frequencies.Length; x++)
            {
                // Each bar is scaled against the tallest bucket, so counts 2 and 4 fill 0.5 and 1.
                OddFrequencies[x].fillAmount = (float)frequencies[x] / frequencies.Max();
            }
        }
    }

    public void Cashout(float currentMultiplier)
    {
        // Only unresolved rows whose target is at or below the current multiplier pay out, so each
        // bet resolves once however many snapshots follow.
        for (int i = 0; i < betActivity.Count; i++)
        {
            if (!activityBars[i].resolved && currentMultiplier >= betActivity[i].multiplier)
            {
                activityBars[i].resolved = true;
                // Win uses the bet's own target, not the current multiplier: a stake of 10 at 2x
                // pays 20 whether the plane is at 2.1 or 3.
                betActivity[i].win = betActivity[i].stake * betActivity[i].multiplier;
                activityBars[i].indicator.gameObject.SetActive(true);
                // Row colour follows the multiplier at which the row was resolved.
                Color col = backHighlight.GetColor(currentMultiplier);
                activityBars[i].indicator.color = col;
                activityBars[i].multiplier.color = col;
                activityBars[i].win.text = betActivity[i].win.ToString(CultureInfo.InvariantCulture);

                activityBars[i].DoWinEffect();

                // A chute is spawned at the airplane's position, carrying the win amount.
                chuteManager.CreateChute(airplane.transform.position, betActivity[i].win);
            }
        }
    }

    public void ShowLosingBets()
    {
        for (int i = 0; i < betActivity.Count; i++)
        {
            // Rows still unresolved after the crash cash-out have lost and get a win of 0.
            if (!activityBars[i].resolved)
            {
                activityBars[i].resolved = true;
                betActivity[i].win = 0;
                activityBars[i].win.text = betActivity[i].win.ToString(CultureInfo.InvariantCulture);
                activityBars[i].DoLoseEffect();
            }
        }
    }

    private void StartGame()
    {
        airplane.TakeOff();

        // Only the vertical scroller starts on takeoff; the horizontal one was started in
        // ResetGame.
        vertGraphCoord.Run();
        jackpotManager.GetJackpot();
    }

    public void OnCrash()
    {
        airplane.Crash();
        // Deactivating freezes the curve at its last shape.
        trajectory.Deactivate();
        horzGraphCoord.Halt();
        vertGraphCoord.Halt();
    }

    private void ResetGame()
    {
        airplane.Reset();
        trajectory.Activate();

        horzGraphCoord.Run();
        // Resetting puts the vertical scroller's time back to 0 but leaves its speed and state as
        // they were.
        vertGraphCoord.Reset();

        ResetBetActivity();

        jackpotManager.GetJackpot();
    }

    private void ResetBetActivity()
    {
        // Walking backward keeps RemoveAt(i) from shifting rows still to be visited.
        for (var i = activityBars.Count - 1; i >= 0; i--)
        {
            activityBars[i].gameObject.SetActive(false);
            activityBars[i].winOutline.gameObject.SetActive(false);
            // Outline and colour are cleared here; the indicator, flag and win text are reset when
            // the row is taken from the pool.
            activityBars[i].multiplier.color = Color.white;
            activityBarPool.Add(activityBars[i]);
            activityBars.RemoveAt(i);
        }

        betActivity.Clear();
        // Clearing the keys lets the same ticket ids show again in the next round.
        ticketIds.Clear();
    }
}
