/*
 * Keyboard-driven settings menu. _menuContent works as a stack of pages whose last entry is the
 * active one: OpenContent pushes a page, Escape pops it, and Escape on the root page closes the
 * panel. While the menu is open, Update blinks the selected button, moves the selection with the
 * arrow keys and fires it with Return. It also eases both the page list and the page itself toward
 * the selection.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField]
    GameObject _settingsPanel;
    [SerializeField]
    ColorTinter _settingsInfo;


    [SerializeField]
    List<Content> _menuContent;
    [SerializeField]
    ScrollList _scrollList;

    [SerializeField]
    Color _blinkerColor;
    [SerializeField]
    float _blinkerSpeed=8;
    bool _settingsOpen = false;

    int _buttonIndex;
    int _currentMenuContent;

    void Update()
    {
        // Recomputed every frame, so it always points at the top of the stack.
        _currentMenuContent = _menuContent.Count - 1;
        if (_settingsOpen)
        {
            // Sine runs -1..1 but the tint clamps to 0..1, so the button blinks for half of each
            // cycle and shows its original color for the other half.
            _menuContent[_currentMenuContent].Buttons[_buttonIndex].ColorTinter.Tint(_blinkerColor, Mathf.Sin(Time.time * _blinkerSpeed));
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                // Untint before moving, otherwise the old button keeps its last blink color.
                ResetButtonTint();
                _buttonIndex++;
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                ResetButtonTint();
                _buttonIndex--;
            }

            _buttonIndex = Mathf.Clamp(_buttonIndex, 0, _menuContent[_currentMenuContent].Buttons.Count - 1);
            if (Input.GetKeyDown(KeyCode.Return))
            {
                _menuContent[_currentMenuContent].Buttons[_buttonIndex].DoOnClickEvent();
            }

            _scrollList.ScrollToElement_Update(_currentMenuContent, _menuContent.Count);
            _menuContent[_currentMenuContent].ScrollList.ScrollToElement_Update(_buttonIndex);
        }


        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Escape();
        }
    }
    void ResetButtonTint()
    {
        _menuContent[_currentMenuContent].Buttons[_buttonIndex].ColorTinter.UnTint();
    }
    public void OpenContent(Content content)
    {
        ResetButtonTint();
        content.gameObject.SetActive(true);
        _menuContent.Add(content);
        _buttonIndex = 0;
    }
    public void Escape()
    {
        if (!_settingsOpen)
        {
            _settingsPanel.SetActive(true);
            _settingsInfo.Tint();
            _settingsOpen = true;
            _buttonIndex = 0;
        }
        else if (_settingsOpen && _menuContent.Count == 1)
        {
            _settingsPanel.SetActive(false);
            _settingsInfo.UnTint();
            _settingsOpen = false;
        }
        else if (_settingsOpen && _menuContent.Count > 1)
        {
            ResetButtonTint();
            // Returning to the previous page starts its selection at the first button, not where
            // it was left.
            _buttonIndex = 0;
            _menuContent[_currentMenuContent].gameObject.SetActive(false);
            _menuContent.RemoveAt(_currentMenuContent);
        }
    }
    public void QuitGame()
    {
        Application.Quit();
    }
}
