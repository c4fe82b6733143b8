/*
 * Holds the text and image references for one ticket row and shows its result: a win tints the
 * shared outline with winColor and plays the particles, and a loss tints it with loseColor with no
 * particles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ActivityBar : MonoBehaviour
{
    public TextMeshProUGUI ticketNumber;
    public TextMeshProUGUI stake;
    public TextMeshProUGUI multiplier;
    public TextMeshProUGUI win;

    public bool resolved;

    public Image indicator;

    public Image winOutline;
    public ParticleSystem winParticles;
    public Color winColor;
    public Color loseColor;

    public void DoWinEffect()
    {
        winOutline.color = winColor;
        winOutline.gameObject.SetActive(true);
        winParticles.Play();
    }

    public void DoLoseEffect()
    {
        winOutline.color = loseColor;
        winOutline.gameObject.SetActive(true);
    }
}
