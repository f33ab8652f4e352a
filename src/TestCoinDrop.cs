/*
 * On each left click, spawns ten gold coins at the clicked world point. They are spread evenly
 * around a random start angle and given the inspector's velocity, gravity and absorb settings.
 */
using UnityEngine;
using ralderix;
using IdleDefense;

public class TestCoinDrop : MonoBehaviour 
{
    public A11Gold goldPrefab;
    public float v0x;
    public float v0y;
    public float g;
    public float absorbX;
    public float absorbY;

	void Start () 
	{
		
	}

	void Update () 
	{
		if (Input.GetMouseButtonDown(0))
		{
			int total = 10;
			float angleStep = 360f / total;
            float startAngle = MathUtils.random(0, 360);

			Vector3 centerPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			for (int i = 0; i < total; i++) 
			{
				A11Gold gold = GameObject.Instantiate<A11Gold>(goldPrefab);

				gold.absorbX = absorbX;
				gold.absorbY = absorbY;
				gold.g = g;

				// The step is 36 degrees for ten coins, plus up to ten degrees of jitter. At angle
				// 90 the coin gets the full v0x sideways, and the cosine term adds 0 to its
				// height.
				float angle = startAngle + i * angleStep + MathUtils.random(-10, 10);

				gold.startVx = v0x * MathUtils.sinDeg(angle);
				gold.startVy = v0y + MathUtils.random(0, 2.5f);
                gold.mHeight = centerPos.y - 2 + MathUtils.cosDeg(angle) / 2.5f;

				gold.transform.position = new Vector3(centerPos.x, centerPos.y, gold.mHeight / 100);

				gold.release(0, false);
			}
		}
	}
}
