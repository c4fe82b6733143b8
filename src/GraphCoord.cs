/*
 * Advances a shader time value on its material by an eased speed each frame. Run eases the speed
 * toward _finalSpeed, Halt stops it, and Reset zeroes the time.
 */
using UnityEngine;

public class GraphCoord : MonoBehaviour
{
    [SerializeField]
    private Material _material;
    [SerializeField]
    private float _finalSpeed;
    [SerializeField]
    private float _acc;
    [SerializeField]
    private State _state;

    public enum State
    {
        Running,
        Halted
    }

    private float _time;
    private float _speed;
    
    private void Start()
    {
    }

    private void Update()
    {
        _time += _speed * Time.deltaTime;
        _material.SetFloat("_time", _time);

        if (_state == State.Running)
        {
            // Each frame closes _acc × dt of the gap: going from 0 toward 10 with _acc 2 and dt
            // 0.016, speed becomes 0.32.
            _speed = Mathf.Lerp(_speed, _finalSpeed, _acc * Time.deltaTime);
        }
    }

    private void ChangeState(State newState)
    {
        if (newState == State.Halted)
        {
            _speed = 0;
            // Folds non-negative time into the range [0, π).
            _time = _time % Mathf.PI;
        }
        _state = newState;
    }


    public void Run()
    {
        ChangeState(State.Running);
    }

    public void Halt()
    {
        ChangeState(State.Halted);
    }

    public void Reset()
    {
        _time = 0;

        _material.SetFloat("_time", _time);
    }
}
