/*
 * Moves the object along a BGCcMath spline and back again in an endless loop, driven by a
 * four-state machine in Update. Start begins in Fly, so the first outbound leg skips the
 * startWaitTime delay; after that the order is Ready, Fly, Wait, FlyReturn, then Ready again. One
 * timer, _speed, is shared by all states and reset or preset at each change. The propellers spin
 * only during the two flight states.
 */
using UnityEngine;


public class FlyingDrone : MonoBehaviour
{
  
       enum DroneState
       {
              Ready, //vor dem Anfang
              Fly,
              Wait,
              FlyReturn
       }

       [SerializeField]
       float startWaitTime = 1f;
       [SerializeField]
       float returnWaitTime = 1f;
       [SerializeField]
       float flyTime = 10f;

       [SerializeField]
       BansheeGz.BGSpline.Components.BGCcMath math;

       //Drohne mit BGSpline verbinden und somit auf dem Weg bewegen

       [SerializeField]
       Transform propellorFL;
       [SerializeField]
       Transform propellorFR;
       [SerializeField]
       Transform propellorRL;
       [SerializeField]
       Transform propellorRR;

       /// <summary>
       /// Seconds waited in Ready and Wait; flight time in Fly and FlyReturn, where _speed /
       /// flyTime (eased on the way out) becomes the distance ratio along the spline.
       /// </summary>
       float _speed;

       Quaternion _savedRotation;

       DroneState droneState;

       private void Start()
       {
              droneState = DroneState.Fly;
       }

       /// <summary>
       /// Turns each propeller about its local Y axis by an angle scaled with frame time, so spin
       /// speed does not depend on frame rate.
       /// </summary>
       void PropellerSpin()
       {
              var factor = Time.deltaTime * 2133f;
              propellorFL.Rotate(0f, factor, 0f);
              propellorFR.Rotate(0f, factor, 0f);
              propellorRL.Rotate(0f, factor, 0f);
              propellorRR.Rotate(0f, factor, 0f);
       }


       /// <summary>
       /// Quadratic ease in and out: t is elapsed time, b the start, c the change and d the
       /// duration; with b 0 and c = d = 10, t 2.5 gives 1.25, t 5 gives 5 and t 10 gives 10.
       /// </summary>
       float easeInOutQuad(float t, float b, float c, float d)
       {
              t /= d / 2;
              if (t < 1) return c / 2 * t * t + b;
              t--;
              return -c / 2 * (t * (t - 2) - 1) + b;
       }

       void Update()
       {
              switch (droneState)
              {
                     case DroneState.Ready:
                            _speed += Time.deltaTime;
                            if (_speed > startWaitTime)
                            {
                                   droneState = DroneState.Fly;
                                   _speed = 0;
                            }
                            break;
                     case DroneState.Fly:
                            // The first 2.5 units of _speed grow at half rate; with flyTime 10
                            // that takes 5 real seconds, so the outbound leg lasts about 12.5
                            // seconds.
                            if (_speed < 2.5f)
                            {
                                   _speed += Time.deltaTime / 2;
                            }
                            else
                            {
                                   _speed += Time.deltaTime;
                            }
                            
                            // Eased so the drone accelerates away from the start and slows near
                            // the end; dividing by flyTime below maps 0..flyTime to a ratio of
                            // 0..1.
                            var spd = easeInOutQuad(_speed, 0, flyTime, flyTime);

                            transform.position = math.CalcByDistanceRatio(BansheeGz.BGSpline.Curve.CurveEvaluator.SplineProperty.Position, spd / flyTime);
                            if (_speed > flyTime)
                            {
                                   droneState = DroneState.Wait;
                                   _speed = 0;
                            }
                            PropellerSpin();
                            break;
                            case DroneState.Wait:
                            _speed += Time.deltaTime;
                            if (_speed > returnWaitTime)
                            {
                                   droneState = DroneState.FlyReturn;
                                   // Preset to flyTime so the return leg starts at ratio 1, the
                                   // far end of the spline.
                                   _speed = flyTime;
                            }
                            break;
                     case DroneState.FlyReturn: //Drone flys on the pass return
                            // Mirrors the outbound timing: full rate down to 2.5, then half rate
                            // near the start, while the ratio itself is not eased.
                            if (_speed < 2.5)
                            {
                                   
                                   _speed -= Time.deltaTime / 2;
                            }
                            else
                            {
                                   _speed -=  Time.deltaTime;
                            }
                            transform.position = math.CalcByDistanceRatio(BansheeGz.BGSpline.Curve.CurveEvaluator.SplineProperty.Position, _speed / flyTime);
                            if (_speed < 0)
                            {
                                   // Reset so Ready counts its startWaitTime from zero before the
                                   // next flight.
                                   droneState = DroneState.Ready;
                                   _speed = 0f;
                            }
                            PropellerSpin();
                            break;
              }
       }
}
