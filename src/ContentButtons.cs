/*
 * Wraps a configurable UnityEvent so menus can fire a button from code, and exposes the
 * ColorTinter used to highlight it.
 */
using UnityEngine;
[RequireComponent(typeof(ColorTinter))]
public class ContentButtons : MonoBehaviour
{
     [SerializeField]
     UnityEngine.Events.UnityEvent _onClick;
    public ColorTinter ColorTinter { get; private set; }
    void Start()
    {
        // Fetched in Start, so the tinter is null until this object's first frame.
        this.ColorTinter= GetComponent<ColorTinter>();
    }
    public void DoOnClickEvent()
    {
        _onClick?.Invoke();
    }
}
