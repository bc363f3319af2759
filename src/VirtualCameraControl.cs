/*
 * Moves this camera to follow a remote base station's GPS position and orientation, received
 * through SmartfoxManager events. Incoming positions are projected onto a flat plane around the
 * map centre, either by equirectangular scaling or by haversine distance, with altitude as height.
 * In queue mode, samples are buffered with their arrival time, and each becomes the blend target
 * once it is older than GameManager.gpsTime, which gives delayed but even playback. In target
 * mode, each sample becomes the new target at once. Update then blends position with Lerp and
 * rotation with Slerp over gpsTime seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class VirtualCameraControl : MonoBehaviour
{
    /// <summary>
    /// Scale from degree differences to scene units, used both by the equirectangular projection
    /// and by EquirectangularDistance.
    /// </summary>
    const float EarthRadiusPixel = 364173f;
    const double FeetPerMeter = 3.28084;
    const double MinPlaneHeight = 30d;

    /// <summary>
    /// Seconds since the current blend began; dividing them by gpsTime gives the blend factor.
    /// </summary>
    float positionTime;
    float rotationTime;

    Vector3 fromPosition = Vector3.zero;
    Vector3 toPosition = Vector3.zero;

    Quaternion fromRotation = Quaternion.identity;
    Quaternion toRotation = Quaternion.identity;

    // debug Text
    public Text debugRotOriginal;
    public Text debugRotCurrent;
    public Text debugPosOriginal;
    public Text debugPosCurrent;

    // coordinate System calculate for GPS locations 
    private enum cEmType { EquiCurrent, HaverSine }

    cEmType positionMethod = cEmType.EquiCurrent;

    [SerializeField]
    Text geoMethodText;

    [SerializeField]
    Text smoothText;

    UnityLocation currentLocation;
    UnityRotation currentRotation;
    bool hasPosition = false;

    /// <summary>
    /// True buffers samples in the queues below; false sends each sample straight to the blend
    /// target. OnSmoothMethodChange toggles this flag.
    /// </summary>
    bool useQueue = true;
    /// <summary>
    /// Each queue holds up to 100 samples, each with its arrival time and value.
    /// </summary>
    UnityQueue<UnityLocation> locationQueue = new UnityQueue<UnityLocation>(100);
    UnityQueue<UnityRotation> rotationQueue = new UnityQueue<UnityRotation>(100);

    private float lastHeight;

    void Start()
    {
        // Subscriptions are made only if SmartfoxManager.instance exists at Start;
        // onBasestationRotation is static and is reached through the class.
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation += OnOrientationUpdate;
            SmartfoxManager.instance.onBasestationLocal += OnPositionUpdate;
            SmartfoxManager.instance.onTakeOff += OnTakeOff;
        }
    }

    void OnDestroy()
    {
        // The static event is unsubscribed in every case, and the instance events only while the
        // instance exists.
        SmartfoxManager.onBasestationRotation -= OnOrientationUpdate;
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.instance.onBasestationLocal -= OnPositionUpdate;
            SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        }
    }
    // Haversine distance 
    private float HaversineDistance(float lon1, float lat1, float lon2, float lat2) 
    {
        // Applies the haversine formula to the angle between the two points, so the result is in
        // the unit of earthRadius; the equirectangular distance is also logged for comparison.
        float earthRadius = 20902231.0f; // Radius of earth in feet
        float lat1Rad = lat1 * Mathf.PI / 180.0f; // latitude1
        float lat2Rad = lat2 * Mathf.PI / 180.0f; // latitude2
        float dLat = (lat2 - lat1) * Mathf.PI / 180.0f; // lat difference
        float dLon = (lon2 - lon1) * Mathf.PI / 180.0f; // lon difference

        float a = Mathf.Sin(dLat / 2.0f) * Mathf.Sin(dLat / 2.0f) + Mathf.Cos(lat1Rad) * Mathf.Cos(lat2Rad) * Mathf.Sin(dLon / 2.0f) * Mathf.Sin(dLon / 2.0f);
        float c = 2.0f * Mathf.Asin(Mathf.Sqrt(a)); // in radians

        float distance = earthRadius * c;

        Debug.Log("equi dis" + EquirectangularDistance(lon1, lat1, lon2, lat2).ToString());

        return distance;
    }
    // distance between two GPS cordinates using Equirectangular project,
    // measuring lat and lon differences approximated to distance on a plane
    private float EquirectangularDistance(float lon1, float lat1, float lon2, float lat2) 
    {
        // Longitude degrees are shrunk by the cosine of the first latitude, so at latitude 60 one
        // degree east counts half as much as one degree north.
        float lonScale = Mathf.Cos(lat1 * Mathf.PI / 180.0f);
        float x = (lon2 - lon1) * lonScale;
        float y = lat2 - lat1;

        Debug.Log("equi  " + (x * EarthRadiusPixel).ToString() + "   " + (y * EarthRadiusPixel).ToString());

        return (Mathf.Sqrt(x * x + y * y) * EarthRadiusPixel);
    }

    void Update()
    {
        if (useQueue)
        {
            positionTime += Time.deltaTime;
            rotationTime += Time.deltaTime;

            // Dequeue returns null when the queue is empty. That ends the catch-up loop below and
            // leaves the camera blending toward the last target.
            if (currentLocation == null)
            {
                currentLocation = locationQueue.Dequeue();
            }
            // Lerp clamps its factor, so once positionTime passes gpsTime the camera rests on
            // toPosition.
            transform.localPosition = Vector3.Lerp(fromPosition, toPosition, positionTime / GameManager.gpsTime);
            if (debugPosCurrent != null)
            {
                debugPosCurrent.text = "QPosition Current " + transform.localPosition.ToString() + "          time" + (positionTime / GameManager.gpsTime).ToString();
            }

            // Every sample older than gpsTime is consumed in turn, and only the last one in the
            // run stays as the target. With gpsTime 1, a sample that arrived at 5.0 s becomes the
            // target on the first frame after 6.0 s and is reached about 1 s later.
            while ((currentLocation != null) && (Time.time - currentLocation.TimeIndex > GameManager.gpsTime))
            {
                toPosition = currentLocation.Position;
                fromPosition = transform.localPosition;
                positionTime = 0;
                currentLocation = locationQueue.Dequeue();
            }

            // Rotation is driven here only while slerpEnabled is false. The same delayed queue
            // logic applies, except that the frame which first takes a sample skips the Slerp.
            if (!GameManager.slerpEnabled)
            {
                if (currentRotation == null)
                {
                    currentRotation = rotationQueue.Dequeue();
                }
                else
                {
                    transform.rotation = Quaternion.Slerp(fromRotation, toRotation, rotationTime / GameManager.gpsTime);

                    if (debugRotCurrent != null)
                    {
                        debugRotCurrent.text = "QRotation Current  " + transform.rotation.eulerAngles.ToString() + "       " + (rotationTime / GameManager.gpsTime).ToString();
                    }
                }

                while ((currentRotation != null) && (Time.time - currentRotation.TimeIndex >= GameManager.gpsTime))
                {
                    toRotation = currentRotation.Rotation;
                    fromRotation = transform.rotation;
                    currentRotation = rotationQueue.Dequeue();
                    rotationTime = 0;
                }
            }
        }
        else
        {
            positionTime += Time.deltaTime;
            // Target mode stops writing the position once the blend time is used up, leaving the
            // last value in place.
            if (positionTime < GameManager.gpsTime)
            {
                transform.localPosition = Vector3.Lerp(fromPosition, toPosition, positionTime / GameManager.gpsTime);

                if (debugPosCurrent != null)
                {
                    debugPosCurrent.text = "Position Current " + transform.localPosition.ToString() + "          time" + (positionTime / GameManager.gpsTime).ToString();
                }
            }
            if (!GameManager.slerpEnabled)
            {
                rotationTime += Time.deltaTime;
                if (rotationTime < GameManager.gpsTime)
                {
                    transform.rotation = Quaternion.Slerp(fromRotation, toRotation, rotationTime / GameManager.gpsTime);

                    if (debugRotCurrent != null)
                    {
                        debugRotCurrent.text = "Rotation Current  " + transform.rotation.eulerAngles.ToString() + "       " + (rotationTime / GameManager.gpsTime).ToString();
                    }
                }
            }
        }
    }


    public void OnOrientationUpdate(float roll, float pitch, float yaw, int uid)
    {
        // Updates for any room id other than GameManager.GS_room_Id are ignored.
        if (GameManager.GS_room_Id != uid)
        {
            return;
        }
        if (!GameManager.slerpEnabled)
        {
            if (useQueue)
            {
                // The rotation is built from Euler angles (-roll, pitch, yaw), so roll is negated
                // and applied on the x axis.
                rotationQueue.Enqueue(new UnityRotation(Quaternion.Euler(-roll, pitch, yaw), Time.time));
            }
            else
            {
                rotationTime = 0;
                fromRotation = transform.rotation;
                toRotation = Quaternion.Euler(-roll, pitch, yaw);
            }

            if (debugRotOriginal != null)
            {
                debugRotOriginal.text = "Rotation server " + (-roll).ToString() + "  " + pitch.ToString() + "  " + yaw.ToString();
            }
        }
    }

    public void OnPositionUpdate(double lon, double lat, double alt, int userId)
    {
        if (GameManager.GS_room_Id != userId)
        {
            return;
        }

        // onBasestationLocal already passes the altitude in feet (SmartfoxManager converts the
        // server's metres), so it is compared in feet here: 10 m arrives as 32.8, above 30.

        if (alt < MinPlaneHeight)
        {
            // Below MinPlaneHeight the AR objects are hidden; at or above it they are shown.
            ClientARObjectManager.instance.arParent.gameObject.SetActive(false);
        }
        else
        {
            ClientARObjectManager.instance.arParent.gameObject.SetActive(true);
        }

        if (hasPosition == false)
        {
            hasPosition = true;
        }

        Vector3 newPos;

        // Haversine mode takes its direction from the raw degree differences, with longitude not
        // scaled by latitude, then normalises it and scales it to the haversine distance.
        if (positionMethod == cEmType.HaverSine)
        {
            float distance = HaversineDistance(DroneMapGoogle.centerLongitude, DroneMapGoogle.centerLatitude, (float)lon, (float)lat);

            newPos = new Vector3((float)(lon - DroneMapGoogle.centerLongitude), 0, (float)lat - DroneMapGoogle.centerLatitude);
            Debug.Log("haver distance" + distance.ToString());
            newPos.Normalize();
            newPos *= distance;
            newPos.y = (float)alt;
        }
        else
        {
            // With a centre latitude of 0, a point 0.001 degrees east gives x = 0.001 × 1 × 364173
            // ≈ 364.2; at a centre latitude of 60, the same offset gives about 182.1.
            float lonScale = Mathf.Cos(DroneMapGoogle.centerLatitude * Mathf.PI / 180.0f);
            float x = (float)((lon - DroneMapGoogle.centerLongitude) * lonScale) * EarthRadiusPixel;
            float z = (float)(lat - DroneMapGoogle.centerLatitude) * EarthRadiusPixel;
            newPos = new Vector3(x, (float)alt, z);
        }
        if (useQueue)
        {
            locationQueue.Enqueue(new UnityLocation(newPos, Time.time));
        }
        else
        {
            // Target mode starts a new blend from wherever the camera is now.
            fromPosition = transform.localPosition;
            toPosition = newPos;
            positionTime = 0;
        }

        if (debugPosOriginal != null)
        {
            debugPosOriginal.text = "HPosition Server " + newPos.ToString();
        }
    }

    public void SetServerPosition(Vector3 position)
    {
        // lastHeight keeps the incoming y value, before any mirroring.
        lastHeight = position.y;

        // Only EquiCurrent is handled; in HaverSine mode the call records lastHeight and does
        // nothing else.
        switch (positionMethod)
        {
            // current equirectangular correct dispalcement
            case cEmType.EquiCurrent:
                {
                    fromPosition = transform.localPosition;
                    // x is mirrored before use, so a position of (5, 2, 3) becomes a target of
                    // (-5, 2, 3).
                    position.x = -position.x;

                    if (useQueue)
                    {
                        locationQueue.Enqueue(new UnityLocation(position, Time.time));
                    }
                    else
                    {
                        toPosition = position;
                        positionTime = 0;
                    }
                }

                if (debugPosOriginal != null)
                {
                    debugPosOriginal.text = "Position Server " + position.ToString();
                }
                break;
        }
    }


    public void LogYaw(float aX, float aY, float roll)
    {
        Debug.Log("yaw " + roll.ToString() + "  " + aX.ToString() + " " + aY.ToString());
    }

    public void OnTakeOff()
    {
        hasPosition = false;
    }

    public void OnPositionMethod()
    {
        // Adding 1 modulo 2 alternates between the two methods.
        positionMethod = (cEmType)(((int)positionMethod + 1) % 2);

        if (geoMethodText != null)
        {
            geoMethodText.text = positionMethod.ToString();
        }
    }

    public void OnSmoothMethodChange()
    {
        // Switching modes leaves queued samples in place, and they are used again when queue mode
        // returns.
        useQueue = !useQueue;
        if (smoothText == null)
            return;

        if (useQueue)
            smoothText.text = "Queue";
        else
            smoothText.text = "Target";
    }

    // fixed size circular queue
    private class UnityQueue<T>
    {
        /// <summary>
        /// front and rear are -1 when the queue is empty; otherwise they index the oldest and
        /// newest items in the ring.
        /// </summary>
        private int rear;
        private int front;
        private int capacity;
        private T[] items;

        public UnityQueue(int size)
        {
            front = rear = -1;
            capacity = size;
            items = new T[size];
        }

        public void Enqueue(T item)
        {
            // On the full condition, the oldest entry is dequeued and the call returns without
            // storing item.
            if ((front == 0 && rear == capacity - 1) || rear == (front - 1) % (capacity - 1))
            {
                Dequeue();
                return;
            }
            if (front == -1)
            {
                front = rear = 0;
                items[rear] = item;
                return;
            }
            // Past the last slot, rear wraps to index 0 when that slot has been freed.
            if (rear == capacity - 1 && front != 0)
            {
                rear = 0;
                items[rear] = item;
                return;
            }
            rear++;
            items[rear] = item;
        }

        public T Dequeue()
        {
            if (front == -1)
            {
                return default(T);
            }
            T item = items[front];
            // The slot is cleared so the array holds no reference to a removed item.
            items[front] = default(T);
            // Removing the only item resets the queue to the empty state.
            if (front == rear)
            {
                front = -1;
                rear = -1;
                return item;
            }
            if (front == capacity - 1)
            {
                front = 0;
                return item;
            }
            front++;
            return item;
        }
    }

    private class UnityLocation
    {
        public Vector3 Position;
        public float TimeIndex;

        public UnityLocation(Vector3 position, float timeIndex)
        {
            Position = position;
            TimeIndex = timeIndex;
        }
    }

    private class UnityRotation
    {
        public Quaternion Rotation;
        public float TimeIndex;

        public UnityRotation(Quaternion rotation, float timeIndex)
        {
            Rotation = rotation;
            TimeIndex = timeIndex;
        }
    }
}
