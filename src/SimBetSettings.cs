/*
 * Shows the simulated-bets checkbox whenever this panel is enabled, matching the current static
 * flag.
 */
using UnityEngine;

public class SimBetSettings : MonoBehaviour
{
    [SerializeField]
    GameObject _checkBox;
    private void OnEnable()
    {
        _checkBox.SetActive(SocketManager.allowSimulatedBets);
    }
}
