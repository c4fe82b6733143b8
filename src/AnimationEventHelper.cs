/*
 * Lets an animation event fire a UnityEvent configured in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventHelper : MonoBehaviour
{
    [SerializeField]
    private UnityEvent _event;

    public void CallAnimationEventHelper()
    {
        _event.Invoke();
    }
}
