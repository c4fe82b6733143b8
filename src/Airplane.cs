/*
 * Moves the plane through one round as a three-state machine. Running shows the plane, snaps it to
 * _startPos and eases it toward _runPos. Flying eases it toward _flyPos plus a random drift
 * offset. Crashed hides the plane and plays the explosion. TakeOff, Crash and Reset are the public
 * ways to change state, and each goes through ChangeState, which applies the one-off side effects
 * before storing the new state that Update reads every frame.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class Airplane : MonoBehaviour
{
    public enum AirplaneState
    {
        Running,
        Flying,
        Crashed
    }
    
    [Header("References")] 
    [SerializeField] private Animator _animator;
    [SerializeField] private float _lerpSpeed;
    [SerializeField] private GameObject _plane;
    [SerializeField] private ParticleSystem _explosionEffect;
    
    [Header("Positioning")] 
    [SerializeField] private Vector3 _startPos;
    [SerializeField] private Vector3 _runPos;
    [SerializeField] private Vector3 _flyPos;
    [SerializeField] private Vector2 _minOffset;
    [SerializeField] private Vector2 _maxOffset;
    [SerializeField] private float _offsetCycleTime;

    private AirplaneState _state;

    private Vector3 _offset;
    private float _offsetTimer;
    
    private void Start()
    {
        ChangeState(AirplaneState.Running);
    }

    private void Update()
    {
        switch (_state)
        {
            case AirplaneState.Running:
            {
                // Lerping by _lerpSpeed * deltaTime each frame closes a fixed share of the
                // remaining gap, so the plane slows as it nears the target.
                transform.position = Vector3.Lerp(transform.position, _runPos, _lerpSpeed * Time.deltaTime);
                break;
            }
            case AirplaneState.Flying:
            {
                //Updating random timer
                if (_offsetTimer <= 0)
                {
                    _offset = new Vector3(Random.Range(_minOffset.x, _maxOffset.x),
                        Random.Range(_minOffset.y, _maxOffset.y), 0);
                    _offsetTimer = _offsetCycleTime;
                }
                else
                {
                    _offsetTimer -= Time.deltaTime;
                }

                //Lerping position after updating timer values
                transform.position = Vector3.Lerp(transform.position, _flyPos + _offset, _lerpSpeed * Time.deltaTime);
                break;
            }
        }
    }

    private void ChangeState(AirplaneState newState)
    {
        switch (newState)
        {
            case AirplaneState.Running:
            {
                _plane.SetActive(true);
                transform.position = _startPos;
                break;
            }
            case AirplaneState.Flying:
            {
                _animator.SetTrigger("HideLandingGear");
                break;
            }
            case AirplaneState.Crashed:
            {
                _plane.SetActive(false);
                _explosionEffect.Play();
                break;
            }
        }
        
        _state = newState;
    }

    public void TakeOff()
    {
        ChangeState(AirplaneState.Flying);
    }

    public void Crash()
    {
        ChangeState(AirplaneState.Crashed);
    }

    public void Reset()
    {
        ChangeState(AirplaneState.Running);
    }
}
