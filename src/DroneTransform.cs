/*
 * Turns incoming GPS fixes, relative positions and Euler angles into the drone's local position
 * and rotation, and eases between them every frame. SetTargetPosition projects latitude, longitude
 * and altitude to local coordinates by one of two methods. In smooth mode it queues the result
 * with a timestamp; otherwise it starts a direct interpolation from the current position. Update
 * drains the queue so that each fix is reached about one gpsTime after it arrived, and it slerps
 * rotation toward the last angles given to SetTargetRotation. The setters and Update share the
 * timers, the start and end vectors and the queue, so a setter call restarts the segment Update is
 * playing.
 */
using System;
using UnityEngine;

public class DroneTransform : MonoBehaviour
{
    /// <summary>
    /// Start point of the current position segment: Update lerps from here toward initialTrans.
    /// </summary>
    Vector3 targetTrans = Vector3.zero;
    /// <summary>
    /// End point of the current position segment.
    /// </summary>
    Vector3 initialTrans = Vector3.zero;

    Quaternion initialQ_ = Quaternion.identity;
    Quaternion targetQ_ = Quaternion.identity;

    /// <summary>
    /// Seconds since the rotation target and the position segment last restarted; divided by
    /// GameManager.gpsTime they give the interpolation fraction.
    /// </summary>
    float timer = 0, timerPosition = 0;
    float roll, pitch, yaw;
    public bool rotationSimpleSlerp;

    /// <summary>
    /// Toggled by OnSmoothMethodChange; chooses between queued, time-delayed playback and direct
    /// interpolation.
    /// </summary>
    bool smoothMothod = true; //Enable or Disable Smoothness


    DroneTransform.PositionMethod _posMethod;

    enum PositionMethod { EquiCurrent, HaverSine };
    /// <summary>
    /// Holds up to 100 timestamped fixes for smooth mode.
    /// </summary>
    RingBuffer<TimedPosition> circularBuffer = new RingBuffer<TimedPosition>(100);
    RingBuffer<TimedRotation> circularBufferRot = new RingBuffer<TimedRotation>(100);
    TimedPosition targetData;
    TimedRotation targetRotationData;
    float heightImu;

    //Circular Buffer
    class RingBuffer<T>
    {
        /// <summary>
        /// head is the index of the newest entry and tail the index of the oldest; both are -1
        /// while the buffer is empty.
        /// </summary>
        int head = -1;
        int tail = -1;
        int capacity = 0;
        T[] dataArray;

        //Constructor
        public RingBuffer(int size)
        {
            head = tail = -1;
            this.capacity = size;
            this.dataArray = new T[size];
        }
        public void Enqueue(T data)
        {
            // When this full test matches, the call removes the oldest entry and the passed data
            // is not stored on that call.
            if ((tail == 0 && head == capacity - 1) || (head == (tail - 1) % (capacity - 1)))
            {
                Dequeue();
            }//if Buffer is filled then get the first element from Buffer

            else
            {
                if (tail == -1)//First data in buffer
                {
                    // The first entry puts both indices at slot 0.
                    tail = head = 0;
                    dataArray[head] = data;
                }
                else if (head == capacity - 1 && tail != 0) // if data is filled in last cell of buffer 
                {
                    // head wraps to slot 0 after the last slot, provided the oldest entry is not
                    // in slot 0.
                    head = 0;
                    dataArray[head] = data;
                }
                else // other cells
                {
                    head++;
                    dataArray[head] = data;
                }
            }
        }

        //Get first data from buffer
        public T Dequeue()
        {
            if (tail == -1) // if buffer empty
            {
                // An empty buffer yields default(T), which is null for the reference types queued
                // here; Update's null checks rely on that.
                return default(T);
            }
            T data = dataArray[tail];
            // Clears the slot so the array no longer references the removed entry.
            dataArray[tail] = default(T);

            // Removing the only entry puts both indices back to -1, the state IsEmpty tests.
            if (tail == head) // if only one data in buffer
            {
                tail = -1;
                head = -1;
                return data;
            }
            // tail wraps from the last slot back to 0.
            if (tail == capacity - 1)
            {
                tail = 0;
                return data;
            }
            tail++;
            return data;
        }


        //Check if Buffer is Empty
        public bool IsEmpty()
        {
            return tail == -1;
        }
    }

    //Data Structures for position, rotation
    class TimedPosition
    {
        public Vector3 Position;
        public float Time;
        public TimedPosition(Vector3 position, float time)
        {
            this.Position = position;
            this.Time = time;
        }
    }
    class TimedRotation
    {
        public Quaternion Rotation;
        public float Time;
        public TimedRotation(Quaternion rotation, float time)
        {
            this.Rotation = rotation;
            this.Time = time;
        }
    }
    //Calculate Distance : Haver sine Logic
    float distanceBetweenLatLong(float x1, float y1, float x2, float y2)
    {
        // Inputs are degrees, with x as longitude and y as latitude. They are converted to
        // radians; a is the haversine term, c the central angle, and the result is c times the
        // constant r.
        const float r = 20902230;
        float fi1 = (y1 / 180.0f) * Mathf.PI;
        float fi2 = (y2 / 180.0f) * Mathf.PI;
        float dfi = ((y2 - y1) / 180.0f) * Mathf.PI;
        float dlmb = ((x2 - x1) / 180.0f) * Mathf.PI;
        float a = Mathf.Sin(dfi / 2) * Mathf.Sin(dfi / 2) +
            Mathf.Cos(fi1) * Mathf.Cos(fi2) * Mathf.Sin(dlmb / 2) * Mathf.Sin(dlmb / 2);
        float c = 2 * Mathf.Asin(Mathf.Sqrt(a));
        float d = r * c;
        return d;
    }

    //Calculate Distance : Equirectangulor
    float distanceBetweenLatLongEC(float x1, float y1, float x2, float y2)
    {
        float kklat;
        float kklong;
        float kkdist;
        // The longitude difference is scaled by the cosine of the first point's latitude and
        // combined with the latitude difference by Pythagoras, then scaled by 364173 per degree.
        // At latitude 60, a 0.001 degree longitude difference gives 0.0005 * 364173, about 182.
        kklat = Mathf.Cos(y1 * Mathf.PI / 180);
        kklong = (x2 - x1) * kklat;
        kklat = y2 - y1;
        Debug.Log("equi  " + (kklong * 364173f).ToString() + "   " + (kklat * 364173f).ToString());
        kkdist = Mathf.Sqrt(kklong * kklong + kklat * kklat) * 364173f;
        return kkdist;
    }

    //Update position of drones on every frame
    protected virtual void Update()
    {
        if (smoothMothod)
        {
            var deltaTime = Time.deltaTime;
            timerPosition += deltaTime;
            timer += deltaTime;

            //Position Calculation
            if (targetData == null)
            {
                if (!circularBuffer.IsEmpty())
                {
                    targetData = circularBuffer.Dequeue();
                }

            }
            else
            {
                // Vector3.Lerp clamps the fraction to 1, so after gpsTime seconds the drone rests
                // at initialTrans until the next segment starts.
                transform.localPosition = Vector3.Lerp(targetTrans, initialTrans, timerPosition / GameManager.gpsTime);
            }


            // A fix is played only once it is more than gpsTime old and a newer one is waiting.
            // The current position then becomes the start, that fix the end, and the next fix
            // becomes the one waited on. With gpsTime 1 and fixes at 0 s and 1 s, the move toward
            // the first fix starts just after 1 s. If several fixes have aged at once, the loop
            // runs again and only the last of them becomes the end point.
            while (targetData != null && !circularBuffer.IsEmpty() && Time.time - targetData.Time > GameManager.gpsTime)
            {
                initialTrans = targetData.Position;
                targetTrans = transform.localPosition;
                timerPosition = 0;
                targetData = circularBuffer.Dequeue();
            }

            //Rotation Calculation
            if (!GameManager.slerpEnabled)
            {
                if (rotationSimpleSlerp)
                {
                    // Covers 20% of the remaining angle each frame, so the speed depends on frame
                    // rate rather than gpsTime.
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetQ_, 0.2f);
                }
                else
                {
                    // Slerp clamps the fraction, so the rotation reaches targetQ_ gpsTime seconds
                    // after SetTargetRotation resets timer.
                    transform.rotation = Quaternion.Slerp(initialQ_, targetQ_, timer / GameManager.gpsTime);
                }

                return;
            }
        }
        else
        {
            timerPosition += Time.deltaTime;
            //Position Calculation
            if (timerPosition < GameManager.gpsTime)
            {
                // Outside smooth mode, position updates stop once timerPosition passes gpsTime.
                transform.localPosition = Vector3.Lerp(targetTrans, initialTrans, timerPosition / GameManager.gpsTime);
            }
            if (!GameManager.slerpEnabled)
            {
                timer += Time.deltaTime;
                if (timer < GameManager.gpsTime)
                {
                    transform.rotation = Quaternion.Slerp(initialQ_, targetQ_, timer / GameManager.gpsTime);
                }
            }
        }
    }

    public void SetTargetRotation(float angleX, float angleY, float angleZ, int seqNum)
    {
        // Repeated identical angles are ignored, so they do not restart the slerp from the current
        // rotation.
        if (pitch != angleY || roll != angleX || yaw != angleZ)
        {
            pitch = angleY;
            roll = angleX;
            yaw = angleZ;
            if (!GameManager.slerpEnabled)
            {
                timer = 0f;
                initialQ_ = transform.rotation;
                // The x angle is negated when the target is built.
                targetQ_ = Quaternion.Euler(-angleX, angleY, angleZ);
            }
        }
    }

    public void SetTargetPosition(double longitude, double latitude, double altitude, int seqNum)
    {
        // A fix equal to the last accepted one is dropped. The last values start at 0, so a first
        // fix of exactly 0, 0, 0 is dropped too.
        if (lastLongitude != longitude || lastLatitude != latitude || lastAltitude != altitude)
        {
            lastLongitude = longitude;
            lastLatitude = latitude;
            lastAltitude = altitude;
            GameManager.droneCurrentHeight = (float)altitude;
            if (!m_takeOff)
                m_takeOff = true;

            Vector3 targetPosition;
            //Calculation of Position
            if (_posMethod == PositionMethod.HaverSine)
            {
                // The direction comes from the raw degree differences, with longitude on x and
                // latitude on z, and is then normalised. Its length is the haversine distance from
                // the map centre, and the altitude goes straight to y.
                float distance = distanceBetweenLatLong(DroneMapGoogle.centerLongitude, DroneMapGoogle.centerLatitude, (float)longitude, (float)latitude);
                Vector3 pos = new Vector3((float)(longitude - DroneMapGoogle.centerLongitude), 0, (float)latitude - DroneMapGoogle.centerLatitude);
                Debug.Log("haver distance" + distance.ToString());
                pos.Normalize();
                pos *= distance;
                pos.y = (float)altitude;
                targetPosition = pos;
            }
            else //Equirectangular method
            {
                if (GameManager.mapWithLandMarks)
                {
                    // With landmarks, each offset is centre minus fix, scaled by its own
                    // GameManager factor.
                    float kklong = (float)((GameManager.CenterLongitude - longitude) * GameManager.CenterScaleX);
                    float kklat = (float)((GameManager.CenterLatitude - latitude) * GameManager.CenterScaleY);
                    Vector3 pos = new Vector3(kklong, (float)altitude, kklat);
                    targetPosition = pos;
                }
                else
                {
                    // The longitude offset is scaled by the cosine of the centre's latitude; at 45
                    // degrees that factor is about 0.707.
                    float kklat = Mathf.Cos((float)CenterLatitude * Mathf.PI / 180);
                    float kklong = (float)((longitude - CenterLongitude) * kklat) * 364173f;
                    float kkdist = (float)(latitude - CenterLatitude) * 364173f;
                    // A NaN offset returns without queuing anything. The last values above are
                    // already updated, so the same fix sent again is ignored.
                    if (float.IsNaN(kklong) || float.IsNaN(kkdist))
                    {
                        return;
                    }
                    Vector3 pos = new Vector3(kklong, (float)altitude, kkdist);
                    targetPosition = pos;
                }
            }
            if (smoothMothod)
            {
                // Stamped with Time.time so Update can hold it until it is gpsTime old.
                circularBuffer.Enqueue(new TimedPosition(targetPosition, Time.time));
            }
            else
            {
                // The current position becomes the start point, targetTrans, and the fix the end
                // point.
                targetTrans = transform.localPosition;
                initialTrans = targetPosition;
                timerPosition = 0f;

            }
        }
    }
    public void SetRelativePosition(Vector3 position)
    {
        // heightImu is recorded even when the Haversine method makes the rest of the call do
        // nothing.
        heightImu = position.y;
        if (_posMethod == PositionMethod.HaverSine)
        {
            return;
        }

        targetTrans = transform.localPosition;
        // x is mirrored before use.
        position.x = -position.x;
        if (smoothMothod)
        {
            circularBuffer.Enqueue(new TimedPosition(position, Time.time));
        }
        else
        {
            initialTrans = position;
            timerPosition = 0f;
        }
    }
    #region SettingForCameras
    //Logs the yaw, roll and pitch values received for the virtual camera
    public void LogYaw(float angleX, float angleY, float angleZ)
    {
        Debug.Log("yaw " + angleZ.ToString() + "  " + angleX.ToString() + " " + angleY.ToString());
    }
    #endregion

    #region FunctionsFollowerDrone
    //Handle Take Off event for StandAlone build
    public void OnTakeOff()
    {
        m_takeOff = false;
    }

    //For Equirectangular and Haversine
    public void OnPositionMethod()
    {
        // Adding 1 modulo 2 flips between the two enum values.
        _posMethod = (DroneTransform.PositionMethod)(((int)_posMethod + 1) % 2);
    }

    //Toggle Smoothness
    public void OnSmoothMethodChange()
    {
        smoothMothod = !smoothMothod;
    }

    #endregion
    /// <summary>
    /// Set by the first accepted fix and cleared by OnTakeOff.
    /// </summary>
    private bool m_takeOff = false;
    protected double lastLongitude = 0, lastLatitude = 0, lastAltitude = 0;
    // The centre the fixes are measured from: the mission map's; the control room's drone measures from the sector's.
    protected virtual double CenterLongitude => GameManager.CenterLongitude;
    protected virtual double CenterLatitude => GameManager.CenterLatitude;
}
