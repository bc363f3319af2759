/*
 * Moves this object back and forth along X between -XChange and +XChange while it bobs up and down
 * within YChange of its start height. Then, if the linked curve's IsSnap is false, it snaps the
 * curve. With FollowUp.Points it calls SnapToBestPoint. With FollowUp.Curve it calls the same, and
 * if that returns false it calls MoveBackRelative(false) on the curve's BGCcMath.
 */
using UnityEngine;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;

namespace BansheeGz.BGSpline.Example
{
    public class BGTestCurveSnapping : MonoBehaviour
    {

        public BGCurve Curve;
        public float XChange = 5;
        public float YChange = 0.5f;


        Vector3 from;
        Vector3 to;
        float initialY;
        bool up = true;

        // Use this for initialization
        void Start()
        {
            // Both endpoints keep the start y and z, so only x differs between them.
            from = new Vector3(-XChange, transform.position.y, transform.position.z);
            to = new Vector3( XChange, transform.position.y, transform.position.z);
            initialY = transform.position.y;
        }

        // Update is called once per frame
        void Update()
        {

            Vector3 position = transform.position;
            // Vertical speed is 2 units per second; at 60 frames per second each step is about
            // 0.033.
            Vector3 v = Vector3.up * Time.deltaTime * 2;
            if (up) position += v;
            else position -= v;

            // Direction flips once y leaves the band initialY ± YChange; with the default of 0.5
            // that band is 1 unit tall.
            if (position.y > initialY +YChange) up = false;
            else if (position.y < initialY - YChange) up = true;

            position = Vector3.MoveTowards(position, to, Time.deltaTime * 2);
            // Only x and z are compared because y keeps bobbing; within 0.1 of the target, the
            // endpoints swap and travel reverses.
            if(Mathf.Abs(position.x- to.x)<0.1f && Mathf.Abs(position.z - to.z) < 0.1f)
            {
                Vector3 s = to;
                to = from;
                from = s;
            }

            transform.position = position;

            if (!Curve.IsSnap) {
                switch (Curve.FollowUpMode)
                {
                    case BGCurve.FollowUp.Points:
                        Curve.SnapToBestPoint();
                        break;
                    case BGCurve.FollowUp.Curve:
                        if (!Curve.SnapToBestPoint())
                        {
                            Curve.GetComponent<BGCcMath>().MoveBackRelative(false);
                        }
                        break;
                }

            }
        }
    }
}
