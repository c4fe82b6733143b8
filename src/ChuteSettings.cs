/*
 * Sets the chute checkbox to match ChuteManager.ShowChute whenever this object is enabled.
 */
using UnityEngine;

public class ChuteSettings : MonoBehaviour
{
    [SerializeField] private GameObject _chuteSettingCheckbox;

    private void OnEnable()
    {
        _chuteSettingCheckbox.SetActive(ChuteManager.ShowChute);
    }
}
