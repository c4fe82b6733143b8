/*
 * Base class for a component that exists once: Awake stores the instance, so that it is set before
 * the component's own OnEnable runs and others can reach it through MonoSingleton<T>.instance.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T instance { get; private set; }

    protected virtual void Awake()
    {
        instance = (T)this;
    }
}
