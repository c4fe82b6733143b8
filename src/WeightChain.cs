/*
 * Animates a hanging chain of instantiated links ending in a weight, swinging each joint by
 * Perlin-noise wind in the XY plane. Joint positions are rebuilt every frame from joint 0 outward,
 * and each link sits midway between its two joints. CutChain picks a joint: links above it keep
 * swinging, while links from it onward drift by _gravity until the weight passes _destructionPos.
 * There they are hidden, particles and a sound play, and the chain returns to plain swinging until
 * ResetWeightChain restores every link.
 */
using UnityEngine;

public class WeightChain : MonoBehaviour
{
    public enum State { SimulatingChain, SimulatingChainAndFall }
    [SerializeField]
    GameObject _chainLink;
    [SerializeField]
    int _linkCount;
    [SerializeField]
    float _linkDistance = 1;
    [SerializeField]
    float _weightDistance = 1;
    [SerializeField]
    Transform _Weight;
    [SerializeField]
    float _ampFactor = .25f;
    [SerializeField]
    float _angleMultiplier = 30;
    [SerializeField]
    float _windStrength = 0.5f;
    [SerializeField]
    Vector3 _gravity = new Vector3(0, 9.8f, 0);
    [SerializeField]
    ParticleSystem _explosionParticles;
    [Header("Simulation")]
    [SerializeField]
    Vector2 _samplePos;
    [SerializeField]
    Vector2 _offset;
    [SerializeField]
    float _destructionPos;
    [SerializeField]
    bool _unparentFallingChain;

    public float WindStrength
    {
        get { return _windStrength; }
        // Clamped to -2..2 since it adds i * strength to every joint's sway, e.g. 2 gives joint 3
        // an offset of 6 before the angle multiplier.
        set { _windStrength = Mathf.Clamp(value, -2, 2); }
    }
    Transform[] _chainLinks;
    Vector3[] _joints;
    int _cutJoint;
    State _state = State.SimulatingChain;
    void Start()
    {
        SetupJoint(_linkCount);
    }
    void SetupJoint(int linkCount)
    {
        // Example: 3 links give 4 transforms (3 links plus the weight) and 5 joints; joint 0 stays
        // at the local origin and joints 1 to 4 place transforms 0 to 3.
        _chainLinks = new Transform[linkCount + 1];
        _joints = new Vector3[linkCount + 2];

        for (int i = 0; i < linkCount; i++)
        {
            GameObject link = Instantiate(_chainLink, transform);
            _chainLinks[i] = link.transform;
        }
        _chainLinks[_chainLinks.Length - 1] = _Weight;
        // Joints.Length as the cut point means nothing is cut, so SimulateChain covers every
        // joint.
        _cutJoint = _joints.Length;
    }
    void Update()
    {
        switch (_state)
        {
            case State.SimulatingChain:
                SimulateChain(_joints, _chainLinks, _cutJoint);
                break;
            case State.SimulatingChainAndFall:
                SimulateChain(_joints, _chainLinks, _cutJoint);
                SimulateFall(_cutJoint, _chainLinks);
                break;
            default:
                break;
        }
    }
    void SimulateChain(Vector3[] joints, Transform[] chainLinks, int maxJoint)
    {
        for (int i = 1; i < maxJoint; i++)
        {
            // Each joint samples noise at its own point that drifts with time, so neighbouring
            // joints sway out of step.
            Vector2 sample = _samplePos + _offset * (i * Vector2.one * Time.time);

            float windsway = Mathf.PerlinNoise(sample.x, sample.y) - 0.5f;
            // Noise of about -0.5..0.5 is scaled by joint depth, and the wind adds a
            // depth-proportional bias, so lower joints swing further.
            windsway = windsway * (i * _ampFactor) + (i * _windStrength);

            Vector3 targetPos = VectorHelpers.RotateOnY(Vector3.back, windsway * _angleMultiplier);
            Vector3 direction = new Vector3(targetPos.x, targetPos.z, 0);

            // Only the last joint, the weight's, uses _weightDistance.
            float distance = (i == joints.Length - 1) ? _weightDistance : _linkDistance;
            joints[i] = joints[i - 1] + distance * direction;
            chainLinks[i - 1].localPosition = (joints[i] + joints[i - 1]) / 2;

            chainLinks[i - 1].eulerAngles = new Vector3(chainLinks[i - 1].eulerAngles.x, chainLinks[i - 1].eulerAngles.y, windsway * _angleMultiplier);
        }
    }
    void SimulateFall(int minJoint, Transform[] chainLinks)
    {
        for (int i = minJoint; i < chainLinks.Length; i++)
        {
            // Moves along _gravity scaled by frame time, so its sign decides the fall direction.
            chainLinks[i].position += _gravity * Time.deltaTime;
        }

        if (chainLinks[chainLinks.Length - 1].position.y <= _destructionPos)
        {
            for (int i = minJoint; i < chainLinks.Length; i++)
            {
                chainLinks[i].gameObject.SetActive(false);
            }



            _explosionParticles.transform.position = chainLinks[chainLinks.Length - 1].position;
            _explosionParticles.Play();

            AudioSource audioSource= MonoSingleton<AudioManager>.instance.PlaySfx(SoundClips.BellExplosion);
            audioSource.pitch =Random.Range(0.7f, 1.2f);

            // _cutJoint is kept, so the remaining chain stays shortened until ResetWeightChain.
            ChangeState(State.SimulatingChain);
        }
    }
    void ChangeState(State state)
    {
        if (state == State.SimulatingChainAndFall)
        {
            if (_unparentFallingChain)
            {
                for (int i = _cutJoint; i < _chainLinks.Length; i++)
                {
                    _chainLinks[i].parent = null;
                }
            }
        }
        _state = state;
    }
    public void CutChain(int joint)
    {
        // Valid cuts are 1 through joints.Length - 2; other values are ignored.
        if (joint <= 0 || joint >= _joints.Length - 1)
        {
            return;
        }
        _cutJoint = joint;
        ChangeState(State.SimulatingChainAndFall);
    }
    public void ResetWeightChain()
    {
        _cutJoint = _joints.Length;
        foreach (var item in _chainLinks)
        {
            item.localPosition = Vector3.zero;
            item.parent = transform;
            item.gameObject.SetActive(true);
        }
        ChangeState(State.SimulatingChain);
    }
}
