/*
 * Spawns parachute objects for cash-outs when the player setting allows it. ShowChute is a static
 * flag loaded from PlayerPrefs on enable, and it is false if the key was never saved.
 * ToggleShowChute flips it and saves it as 1 or 0. CreateChute reads it and fills a RobotData with
 * the start position, the amount, and random end position and direction values from the serialized
 * ranges.
 */
using UnityEngine;
using static UnityEngine.Random;
using static UnityEngine.PlayerPrefs;

public class ChuteManager : MonoBehaviour
{
    public static bool ShowChute { get; private set; }
    public static string ChuteKey { get; } = "showChute";

    [SerializeField] private GameObject _chutePrefab;
    [Header("Limits and Numbers")]
    [SerializeField] private Vector2 _startYDir = new Vector2(-4, -10);
    [SerializeField] private Vector2 _endYPos = new Vector2(-2.5f, 3);
    [SerializeField] private Vector2 _endYDir = new Vector2(-1, -5);
    [SerializeField] private Vector2 _endXPos = new Vector2(-6.7f, 15);

    private void OnEnable()
    {
        if(HasKey(ChuteKey))
        {
            ShowChute = GetInt(ChuteKey) == 0 ? false : true;
        }
    }

    public ChuteController CreateChute(Vector3 pos, float amount)
    {
        // if show chute == enable chute
        if(!ShowChute)
            return null;

        GameObject chute = Instantiate(_chutePrefab, transform);
        Vector3 rand = new Vector3(0, 0, Range(-.5f, 0));
        chute.transform.localPosition = rand;

        ChuteController controller = chute.GetComponent<ChuteController>();
        RobotData dat = new RobotData(pos.y, Range(_startYDir.x, _startYDir.y), Range(_endYPos.x, _endYPos.y), Range(_endYDir.x, _endYDir.y), pos.x, Range(_endXPos.x, _endXPos.y), amount);
        controller.RunRobot(dat);

        return controller;
    }

    public void ToggleShowChute(GameObject checkbox)
    {
        ShowChute = !ShowChute;
        SetInt(ChuteKey, ShowChute ? 1 : 0);
        
        checkbox.SetActive(ShowChute);
    }

}
