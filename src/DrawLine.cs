using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Aiming input of the game scene: press, drag and release pull the catapult and shoot towards the
/// pointer. While aiming, dots run along the path the ball will take, bouncing off the side walls
/// and stopping at the first piece hit.
/// </summary>
public class DrawLine : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public static DrawLine Instance;
    public static bool booster = false;

    public LinePoint linePoint_prefab;
    public float length = 5f;
    public float boosterLength = 15f;
    public float pointsDistance = 0.35f;
    public float speed = 0.5f;

    /// <summary>
    /// A point behind the anchor, the anchor, then each wall hit and the end of the path, then a
    /// point past the end. The ball flies from the anchor towards waypoints[2].
    /// </summary>
    public Vector2[] waypoints = new Vector2[3];

    private const float maxDistance = 30f;
    private const int maxBounces = 4;
    private const float ballRadius = 0.3f;

    private List<LinePoint> points = new List<LinePoint>();
    private List<Vector2> path = new List<Vector2>();
    private SplineCurve curve = new SplineCurve();
    private bool aiming;
    private bool canShoot;
    private Vector3 aimPoint;
    private float offset;
    private int layerSideBorder;
    private int layerMask;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        layerSideBorder = LayerMask.NameToLayer(Strings.SideBorder);
        layerMask = (1 << layerSideBorder) | (1 << LayerMask.NameToLayer(Strings.Ball)) | (1 << LayerMask.NameToLayer(Strings.Card)) | (1 << LayerMask.NameToLayer(Strings.Block));

        for (int i = 0; i < boosterLength / pointsDistance; i++)
        {
            LinePoint point = Instantiate(linePoint_prefab, Vector3.zero, Quaternion.identity);
            point.gameObject.SetActive(false);
            points.Add(point);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GamePlay.Instance.GameStatus != GameStatus.Playing || Popup.isFocused)
            return;

        aiming = true;
        Catapult.Instance.SetActiveSpring(true);
        ChangeLineColor();
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!aiming)
            return;

        aimPoint = Camera.main.ScreenToWorldPoint(eventData.position);
        aimPoint.z = 0;
    }

    /// <summary>
    /// The shot goes where the pointer is released; a release that points downwards cancels it.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!aiming)
            return;

        OnDrag(eventData);
        Aim();
        aiming = false;
        HidePoints();

        if (canShoot)
        {
            Catapult.Instance.LaunchBallFromCatapult();
        }
        else if (Catapult.Instance.Ball is Booster_Magic)
        {
            (Catapult.Instance.Ball as Booster_Magic).HighlightBall(null);
        }
        Catapult.Instance.SetActiveSpring(false);
    }

    /// <summary>
    /// The catapult eases towards the pointer every frame, not only when the pointer moves.
    /// </summary>
    void Update()
    {
        if (!aiming)
            return;

        Aim();
        if (canShoot)
        {
            Catapult.Instance.UpdateCatapult(aimPoint);
            Catapult.Instance.CatapultPlatformAdjust();
            DrawPoints();
        }
        else
        {
            HidePoints();
        }
    }

    /// <summary>
    /// Only an aim above the anchor can shoot; a magic booster previews the balls it would recolour.
    /// </summary>
    void Aim()
    {
        Vector2 start = Catapult.Instance.anchor.transform.position;
        Vector2 dir = ((Vector2)aimPoint - start).normalized;
        canShoot = dir.y > 0.1f;
        if (!canShoot)
            return;

        ColorBallScript target = FindPath(start, dir);
        if (Catapult.Instance.Ball is Booster_Magic)
        {
            (Catapult.Instance.Ball as Booster_Magic).HighlightBall(target);
        }
    }

    void HidePoints()
    {
        foreach (LinePoint point in points)
        {
            point.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills waypoints and returns the colour ball the path ends on, if any.
    /// </summary>
    ColorBallScript FindPath(Vector2 start, Vector2 dir)
    {
        ColorBallScript target = null;
        float distance = maxDistance;

        path.Clear();
        path.Add(start - dir);
        path.Add(start);
        for (int i = 0; i <= maxBounces; i++)
        {
            // Hits come nearest first.
            RaycastHit2D[] hits = Physics2D.LinecastAll(start, start + dir * distance, layerMask);
            if (hits.Length == 0)
            {
                path.Add(start + dir * distance);
                break;
            }

            RaycastHit2D hit = hits[0];
            if (hit.collider.gameObject.layer != layerSideBorder)
            {
                path.Add(hit.point);
                target = hit.collider.GetComponent<ColorBallScript>();
                break;
            }

            // The ball turns where its edge, not its centre, meets the wall.
            Vector2 point = hit.point - dir * (ballRadius / Mathf.Abs(dir.x));
            path.Add(point);
            distance -= Vector2.Distance(start, point);
            dir = new Vector2(-dir.x, dir.y);
            start = point + dir * 0.01f;
        }
        path.Add(path[path.Count - 1] + dir);
        waypoints = path.ToArray();
        return target;
    }

    /// <summary>
    /// Dots keep moving forward along the path and shrink towards its visible end.
    /// </summary>
    void DrawPoints()
    {
        float visible = booster ? boosterLength : length;
        float pathLength = 0;
        for (int k = 1; k < waypoints.Length - 2; k++)
        {
            pathLength += Vector2.Distance(waypoints[k], waypoints[k + 1]);
        }
        if (pathLength < visible)
        {
            visible = pathLength;
        }

        offset = (offset + speed * Time.deltaTime) % pointsDistance;
        for (int i = 0; i < points.Count; i++)
        {
            LinePoint point = points[i];
            point.magnitude = offset + i * pointsDistance;
            point.gameObject.SetActive(point.magnitude < visible);
            if (point.magnitude < visible)
            {
                point.transform.position = GetPoint(point.magnitude);
                point.transform.localScale = Vector3.one * (point.maxScale * (1f - point.magnitude / visible));
            }
        }
    }

    /// <summary>
    /// Point at a distance along the path, each stretch drawn as a spline through its waypoints.
    /// </summary>
    Vector2 GetPoint(float distance)
    {
        int k = 1;
        float segment = Vector2.Distance(waypoints[1], waypoints[2]);
        while (distance > segment && k < waypoints.Length - 3)
        {
            distance -= segment;
            k++;
            segment = Vector2.Distance(waypoints[k], waypoints[k + 1]);
        }
        curve.ApplyPoints(waypoints[k - 1], waypoints[k], waypoints[k + 1], waypoints[k + 2]);
        return curve.GetPoint(distance / segment);
    }

    public void ChangeLineColor()
    {
        Color color = Color.white;
        Ball ball = Catapult.Instance.Ball;
        if (ball != null && ball.colorBall != null)
        {
            switch (ball.colorBall.mainColor)
            {
                case BallType.blue:
                    color = GameColors.colorBlue;
                    break;
                case BallType.green:
                    color = GameColors.colorGreen;
                    break;
                case BallType.red:
                    color = GameColors.colorRed;
                    break;
                case BallType.violet:
                    color = GameColors.colorViolet;
                    break;
                case BallType.yellow:
                    color = GameColors.colorYellow;
                    break;
            }
        }

        foreach (LinePoint point in points)
        {
            point.spriteRenderer.DOColor(color, 0.2f);
        }
    }
}
