using UnityEngine;

// Ball and Court are in the gameworld, which is using TimeScale to "freeze" it,
// but we want the ref to still track it
//
public class RefFollowBall : MonoBehaviour
{
	public bool followBallHeight = true;

	void Update()
	{
		if(TennisCourt.instance == null || TennisCourt.instance.ball == null)
		{
			transform.LookAt(Vector3.up * transform.position.y);
			return;
		}

		// Ball and Court are in the gameworld, which is using TimeScale to "freeze" it,
		// but we want the ref to still track it
		Transform ball = TennisCourt.instance.ball.transform;
		if (followBallHeight)
		{
			transform.LookAt(ball);
		}
		else
		{
			Vector3 pos = ball.position; 
			pos.y = transform.position.y;
			transform.LookAt(pos);
		}
	}
}
