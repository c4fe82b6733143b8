/*
 * Shows one jackpot row: the label, and the amount with two decimals, so 12.5 shows as 12.50.
 */
using TMPro;

using UnityEngine;

public class JackpotUI : MonoBehaviour
{
    public TMP_Text Label;

    public TMP_Text Amount;

    public void SetDetails(string label, float amount)
    {
        Label.text = label;
        Amount.text = amount.ToString("0.00");
    }
}
