/*
 * Keeps lines drawn from this star to its nearest other stars, recomputed every frame from the
 * game manager's star list. A line is destroyed when its star leaves the nearest set, kept while
 * the star stays in it, and instantiated as a child of this object when a star newly enters the
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConnectToClosestStars : MonoBehaviour
{
    [SerializeField] private int _connectCount = 2;
    [SerializeField] private TrackingLine _trackingLinePrefab;

    private Dictionary<Star, TrackingLine> _connected;
    private Star _selfStar;

    private void Awake()
    {
        _connected = new Dictionary<Star, TrackingLine>();
        _selfStar = GetComponent<Star>();
    }

    private void Update()
    {
        IReadOnlyList<Star> stars = GameControl.GameManager.Instance.Stars;

        Vector3 pos = transform.position;
        List<(Star star, float distance)> starsDistances = stars.Where(star => !ReferenceEquals(_selfStar, star)).Select(star => (star, Vector3.Distance(star.transform.position, pos))).ToList();
        starsDistances.Sort((a, b) => a.distance.CompareTo(b.distance));

        // With a count of 2 and other stars at distances 3, 1 and 5, the stars at 1 and 3 are
        // chosen; if there are fewer stars than the count, all of them are taken.
        List<Star> newConnected = starsDistances.Take(_connectCount).Select(t => t.star).ToList();
        
        foreach ((Star star, TrackingLine trackingLine) in _connected)
        {
            if (!newConnected.Any(s => ReferenceEquals(star, s)))
            {
                Destroy(trackingLine.gameObject);
            }
        }

        Dictionary<Star, TrackingLine> buf = new Dictionary<Star, TrackingLine>();
        foreach (var star in newConnected)
        {
            if (!_connected.TryGetValue(star, out var trackingLine))
            {
                trackingLine = Instantiate(_trackingLinePrefab, transform);
                trackingLine.Following1 = transform;
                trackingLine.Following2 = star.transform;
            }
            buf.Add(star, trackingLine); 
        }

        // Swapping in the rebuilt map drops the entries whose lines were destroyed above.
        _connected = buf;
    }
}
