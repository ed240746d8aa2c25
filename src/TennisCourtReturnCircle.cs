using UnityEngine;

public class TennisCourtReturnCircle : MonoBehaviour
{
    public GameObject visualsPrefab;

    public bool isValid { get; private set; }
    private GameObject visuals;
    private float ballHeightAtReturnLocation;

    public void Awake()
    {
        visuals = Instantiate(visualsPrefab);
        visuals.transform.SetParent(transform, false);

        visuals.SetActive(false);

        isValid = false;
    }

    public void CalculateLocation(float minDepth, float maxDepth, float preferredHeight, bool isVolley)
	{
		TennisBall ball = TennisCourt.instance.ball;
        if (ball.hitNetIndex != -1 || ball.bounceCount < 2)
        {
            Vector2 intersection;
            Vector3 position = ball.transform.position;
            Vector3 target = position + ball.baseHitDirection;
            Vector2 goalCentreLeft = new Vector2(0.0f, 0.5f * (minDepth + maxDepth));
            Vector2 goalCentreRight = new Vector2(1.0f, 0.5f * (minDepth + maxDepth));

            if (MathUtil.LineLineIntersection(new Vector2(position.x, position.z), new Vector2(target.x, target.z), goalCentreLeft, goalCentreRight, out intersection))
            {
                transform.position = new Vector3(intersection.x, 0.0f, intersection.y);
                isValid = true;
            }
            else
            {
                Clear();
            }
        }
        else
        {
            // if the ball hasn't hit the net and bounces twice, return its location closest to the preferred height
            float bestHeightDiff = float.MaxValue;
            float bestHeight = float.MaxValue;
            int startIndex = isVolley ? 0 : ball.bounceIndices[0];
            int endIndex = isVolley ? ball.bounceIndices[0] : ball.bounceIndices[1];
            for (int i = startIndex; i < endIndex; ++i)
            {
                Vector3 position = ball.nodes[i].position;

                // once a location within the depth bounds is found, only consider locations within them
                if (bestHeight < float.MaxValue || (position.z >= minDepth && position.z <= maxDepth))
                {
                    // skip all if outside depth bounds
                    if (position.z < minDepth || position.z > maxDepth)
                    {
                        continue;
                    }

                    // if this location better than (over or under than target height by less), store it as the best candidate
                    float heightDiff = Mathf.Abs(position.y - preferredHeight);
                    if (heightDiff < bestHeight)
                    {
                        transform.position = new Vector3(position.x, 0.0f, position.z);
                        ballHeightAtReturnLocation = position.y;
                        bestHeight = heightDiff;
                        isValid = true;
                    }
                }
                else
                {
                    // if no locations under the boundary were found, return the best case found outside of them
                    float heightDiff = Mathf.Abs(position.y - preferredHeight);
                    if (heightDiff < bestHeightDiff)
                    {
                        transform.position = new Vector3(position.x, 0.0f, position.z);
                        ballHeightAtReturnLocation = position.y;
                        bestHeightDiff = heightDiff;
                        isValid = true;
                    }
                }
            }
        }
    }

    public void SetLocation(Vector3 location, bool valid = true)
    {
        transform.position = location;
        isValid = valid;
    }

    public void Clear()
    {
        visuals.SetActive(false);
        isValid = false;
    }

    public void Show(bool show)
    {
        visuals.SetActive(show);
    }

    public bool IsHeightWithinReach(float playerReachHeight)
    {
        return ballHeightAtReturnLocation <= playerReachHeight;
    }
}
