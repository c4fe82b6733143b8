/*
 * One settings page that exposes its vertical ScrollList and its buttons to SettingsMenu, and
 * sizes the list in Awake to one element per button.
 */
using System.Collections.Generic;
using UnityEngine;

public class Content : MonoBehaviour
{
    [SerializeField]
    ScrollList _scrollList;
    [SerializeField]
    List<ContentButtons> buttons;

    public ScrollList ScrollList { get { return _scrollList; } }
    public List<ContentButtons> Buttons { get { return buttons; } }

    private void Awake()
    {
        _scrollList.SetListVariables(ScrollListAxis.Vertical, buttons.Count);
    }
}
