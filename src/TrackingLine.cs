/*
 * Redraws a two-point line between two followed transforms every frame and hides the renderer
 * while either transform is missing, for example after a followed object is destroyed.
 */
using UnityEngine;

public class TrackingLine : MonoBehaviour
{
    private LineRenderer _lineRenderer;
    public Transform Following1;
    public Transform Following2;

    private void Start()
    {
        _lineRenderer = GetComponent<LineRenderer>();
    }

    void Update()
    {
        bool enabled = Following1 != null && Following2 != null;
        _lineRenderer.enabled = enabled;

        if (enabled)
        {
            Vector3[] positions = new[] { Following1.position, Following2.position };
            _lineRenderer.SetPositions(positions);
        }
    }
}
