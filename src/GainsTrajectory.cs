/*
 * Draws the gains curve as a sprite stretched between a fixed start point and an offset target,
 * and feeds cubic coefficients to its material each frame while active. Update recomputes the
 * endpoints and calls UpdateTrajectory. Activate and Deactivate redraw once and toggle the
 * renderer; while inactive, the last drawn shape stays frozen.
 */
using UnityEngine;

public class GainsTrajectory : MonoBehaviour
{
    [SerializeField]
    private Vector3 _startPosition;

    [SerializeField]
    private Transform _endPositionTarget;

    [SerializeField]
    private Vector3 _endPosOffset;

    [SerializeField]
    private Vector3 _startDir;
    [SerializeField]
    private Vector3 _endDir;

    public enum TrajectoryState
    {
        Inactive,
        Active
    }

    /// <summary>
    /// Starts active, so the curve follows the target from the first frame without any Activate
    /// call.
    /// </summary>
    private TrajectoryState _state = TrajectoryState.Active;

    private C1CubicCurve _c1Curve;

    private Material _material;

    private Camera _cam;

    private SpriteRenderer _spriteRenderer;
    
    private void Start()
    {
        _c1Curve = new C1CubicCurve();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Renderer.material gives this renderer its own material instance, so the shader values
        // set below change only this sprite.
        _material = _spriteRenderer.material;
        _cam = FindObjectOfType<Camera>();
    }

    private void Update()
    {
        if (_state == TrajectoryState.Inactive)
            return;
        
        var endPos = _endPositionTarget.position + _endPosOffset;
        var startPos = _startPosition;

        UpdateTrajectory(startPos, endPos);
    }

    private void UpdateTrajectory(Vector3 startPos, Vector3 endPos)
    {
        // The sprite spans the box between the two points. For example, start (0,0,0) and end
        // (4,2,0) give scale (4,2,0) and, below, center (2,1).
        transform.localScale = (endPos - startPos);

        var center = (endPos + startPos) / 2f;
        // Only x and y follow the midpoint; the sprite keeps its own depth.
        transform.position = new Vector3(center.x, center.y, transform.position.z);

        // Slopes are scaled by the box height, so with height 2 and a _startDir.y of 1 the start
        // slope passed is 2.
        _c1Curve.CalculateCoefficients(startPos.y, _startDir.y * transform.localScale.y, endPos.y, _endDir.y * transform.localScale.y);

        _material.SetFloat("_a", _c1Curve.A);
        _material.SetFloat("_b", _c1Curve.B);
        _material.SetFloat("_c", _c1Curve.C);
        _material.SetFloat("_d", _c1Curve.D);
    }

    private void ChangeState(TrajectoryState newState)
    {
        _state = newState;
        switch (newState)
        {
            // The renderer is hidden before this last redraw, so the material keeps the final
            // shape while nothing is shown.
            case TrajectoryState.Inactive:
                _spriteRenderer.enabled = false;
                UpdateTrajectory(_startPosition, _endPositionTarget.position + _endPosOffset);
                break;
            case TrajectoryState.Active:
                // Redrawing before enabling the renderer keeps the first visible frame from
                // showing the previously frozen curve.
                UpdateTrajectory(_startPosition, _endPositionTarget.position + _endPosOffset);
                _spriteRenderer.enabled = true;
                break;
        }
    }

    public void Deactivate()
    {
        ChangeState(TrajectoryState.Inactive);
    }

    public void Activate()
    {
        ChangeState(TrajectoryState.Active);
    }
}
