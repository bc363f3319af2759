/*
 * Draws a radar marker for each energy ball in ClientARObjectManager every frame, reusing a pool
 * of ballPrefab instances that grows as needed and destroying the surplus when balls disappear.
 */
using System.Collections.Generic;
using UnityEngine;

public class ARObjectsRadar : MonoBehaviour
{
    List<Transform> balls = new List<Transform>();
    [SerializeField]
    GameObject ballPrefab;
    public float factor = 0.00053333334f;
    // Update is called once per frame
    void Update()
    {
        List<Weapon> enegyBalls = ClientARObjectManager.instance.enegyBalls;
        int i;
        for (i = 0; i < enegyBalls.Count; i++)
        {
            if (balls.Count <= i)
            {
                Transform ball = Instantiate(ballPrefab, this.transform).transform;
                balls.Add(ball);
                ball.SetParent(this.transform);
            }
            Vector3 pos = CockpitLoader.instance.virtualCamera.transform.InverseTransformPoint(enegyBalls[i].transform.position);
            // The ball's forward distance from the camera becomes the radar's vertical axis and
            // its height is dropped, so a ball 1000 units ahead lands at y = 1000 × factor ≈
            // 0.533.
            pos.y = pos.z;
            pos.z = 0;
            balls[i].localPosition = pos * factor;
        }
        if (i < balls.Count)
        {
            int j = i;
            for (; i < balls.Count; i++)
            {
                Destroy(balls[i].gameObject);
            }
            balls.RemoveRange(j, balls.Count - j);
        }
    }
}
