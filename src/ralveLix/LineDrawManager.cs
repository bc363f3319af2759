/*
 * Lets the local player draw freehand lines over a UI panel with the mouse, and mirrors each
 * player's lines to the others through public "line" messages. Update turns mouse input into
 * CreateLine and UpdateLine calls, and each accepted point triggers SendLineUpdate, which sends
 * the whole current line scaled down by half the VideoScreenRect panel size.
 * OnReceivedLineRenderer keeps one UILineRenderer per sending user, rebuilds its points from each
 * message by scaling back up, and removes it a second after the sender stops. UILineRenderer turns
 * its point list into a mesh of thick segments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Core;

namespace ralveLix
{
    public class LineDrawManager : MonoBehaviour
    {
        private UILineRenderer lr;
        private bool drawing;
        /// <summary>
        /// Last point accepted into lr, in lr's local space; UpdateLine measures the 10-unit
        /// spacing from it.
        /// </summary>
        private Vector2 previousDrawPoint;
        [SerializeField] private GameObject uiLine;
        private RectTransform drawingPanelRectTransform;
        private bool isPlaybackSender = false;
        private bool IsPlaybackReceiver = false;

        // Start is called before the first frame update
        void Start()
        {
            drawingPanelRectTransform = GetComponent<RectTransform>();
            // Paired with the removal in OnDestroy, so a destroyed manager stops receiving line
            // messages.
            Network.MessageDispatcher.Instance.AddMessageListener("line", OnReceivedLineRenderer);
        }

        void OnDestroy()
        {
            Network.MessageDispatcher.Instance.RemoveMessageListener("line", OnReceivedLineRenderer);
        }


        /// <summary>
        /// Remote lines keyed by sender user Id; an entry lasts from the sender's first message
        /// until one with active false.
        /// </summary>
        Dictionary<int, UILineRenderer> lineRenderers = new Dictionary<int, UILineRenderer>();

        void OnReceivedLineRenderer(BaseEvent evt)
        {
            User sender = (User)evt.Params["sender"];
            ISFSObject sfsObj = (SFSObject)evt.Params["data"];
            bool isLeft = sfsObj.GetBool("isLeft");
            bool active = sfsObj.GetBool("active");

            ISFSArray points = sfsObj.GetSFSArray("points");

            // find corresponding player's line renderer
            UILineRenderer receiverLR;
            if (lineRenderers.ContainsKey(sender.Id))
            {
                receiverLR = lineRenderers[sender.Id];
            }
            else
            {
                receiverLR = Instantiate(uiLine, transform).GetComponent<UILineRenderer>();
                lineRenderers.Add(sender.Id, receiverLR);

                // Colour is chosen only at creation, from the first message's isLeft flag, and
                // SetMaterialDirty makes the graphic pick it up.
                if (!isLeft)
                    receiverLR.color = GameManager.otherPlayerDrawingColor;

                receiverLR.SetMaterialDirty();
            }

            // Each message carries the whole line, so old points are replaced rather than appended
            // to.
            receiverLR.points.Clear();

            float halfWidth = VideoScreenRect.Instance.panel.rect.width * 0.5f;
            float halfHeight = VideoScreenRect.Instance.panel.rect.height * 0.5f;

            // Points arrive as flat x,y pairs, and integer division drops an unpaired trailing
            // value. Example: a sender half-width of 400 turns x 200 into 0.5, which a receiver
            // with half-width 600 draws at 300.
            for (int i = 0; i < points.Count / 2; i++)
            {
                int index = i * 2;
                receiverLR.points.Add(new Vector2((float)points.GetDouble(index) * halfWidth, (float)points.GetDouble(index + 1) * halfHeight));
            }
            receiverLR.SetVerticesDirty();

            if (!active)
            {
                // Removing the entry makes the sender's next message start a new renderer while
                // this one disappears after one second.
                Destroy(receiverLR.gameObject, 1.0f);
                lineRenderers.Remove(sender.Id);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Drawing input is handled only while MouseFuntionSelection.isRemovingPart() returns
            // true.
            if (!MouseFuntionSelection.isRemovingPart())
                return;

            if (Input.GetMouseButtonDown(0))
            {
                CreateLine(Input.mousePosition);
            }

            // On the press frame both branches run: CreateLine sets drawing, then UpdateLine sees
            // zero distance and adds nothing. A press outside the panel makes CreateLine retry on
            // every held frame until the pointer enters it.
            if (Input.GetMouseButton(0))
            {
                if (drawing)
                {
                    UpdateLine(Input.mousePosition);
                }
                else
                {
                    CreateLine(Input.mousePosition);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (drawing)
                {
                    Destroy(lr.gameObject, 1.0f);
                    drawing = false;
                    // Sent after drawing is cleared, so the message carries active false and
                    // receivers remove their copy.
                    SendLineUpdate();
                }
            }
        }

        IEnumerator DelayedTrailSend()
        {
            yield return new WaitForSeconds(0.1f);
            SendLineUpdate();
        }

        void SendLineUpdate()
        {
            ISFSObject sfsObj = new SFSObject();
            sfsObj.PutBool("isLeft", GameManager.iAmLeft);
            sfsObj.PutBool("active", drawing);

            ISFSArray sfsPoints = new SFSArray();

            float halfWidth = VideoScreenRect.Instance.panel.rect.width * 0.5f;
            float halfHeight = VideoScreenRect.Instance.panel.rect.height * 0.5f;
            // Local points are divided by half the panel size, so receivers can rescale them to
            // their own panel.
            for (int i = 0; i < lr.points.Count; i++)
            {
                sfsPoints.AddDouble(lr.points[i].x / halfWidth);
                sfsPoints.AddDouble(lr.points[i].y / halfHeight);
            }

            sfsObj.PutSFSArray("points", sfsPoints);
            Network.MessageDispatcher.Instance.SendPublicMessageWithData("line", sfsObj);
        }

        void CreateLine(Vector3 position)
        {
            Vector2 positionPointInRect = drawingPanelRectTransform.InverseTransformPoint(position);
            if (drawingPanelRectTransform.rect.Contains(positionPointInRect))
            {
                drawing = true;
                lr = Instantiate(uiLine, transform).GetComponent<UILineRenderer>();
                lr.points.Clear();

                if (!GameManager.iAmLeft)
                    lr.color = GameManager.otherPlayerDrawingColor;

                Vector2 convertedPosition = lr.GetComponent<RectTransform>().InverseTransformPoint(position);
                lr.points.Add(convertedPosition);
                previousDrawPoint = convertedPosition;
                lr.SetMaterialDirty();
            }
        }

        void UpdateLine(Vector3 position)
        {
            // Points outside lr's rect or within 10 units of the last point are dropped, which
            // limits both vertex count and how often messages are sent.
            Vector2 positionPointInRect = lr.rectTransform.InverseTransformPoint(position);
            bool isValid = lr.rectTransform.rect.Contains(positionPointInRect);

            if (isValid && Vector3.Distance(previousDrawPoint, positionPointInRect) > 10f)
            {
                previousDrawPoint = positionPointInRect;
                lr.points.Add(positionPointInRect);
                lr.SetVerticesDirty();
                SendLineUpdate();
            }
        }

    }

    public class UILineRenderer : Graphic
    {
        public List<Vector2> points = new List<Vector2>();
        public float thickness = 10;
        public bool center = true;

        public RectTransform rectTransform;

        protected override void Awake()
        {
            base.Awake();
            rectTransform = GetComponent<RectTransform>();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (points.Count < 2)
                return;

            // Each segment adds five vertices (two sides at its start, two sides and the centre at
            // its end), so segment i begins at vertex i*5, and 0,1,3 and 3,2,0 form its quad.
            for (int i = 0; i < points.Count - 1; ++i)
            {
                CreatePolygonBetween(points[i], points[i + 1], vh);

                int index = i * 5;
                vh.AddTriangle(index, index + 1, index + 3);
                vh.AddTriangle(index + 3, index + 2, index);

                // From the second segment on, two triangles fill the joint with this segment's
                // start sides and the previous segment's end: for i=1, index 5, they are (5,4,2)
                // and (6,4,3), 4 being the previous end centre.
                if (i != 0)
                {
                    vh.AddTriangle(index, index - 1, index - 3);
                    vh.AddTriangle(index + 1, index - 1, index - 2);
                }
            }
        }

        void CreatePolygonBetween(Vector3 pointA, Vector3 pointB, VertexHelper vh)
        {
            // With center set, every vertex is shifted by minus half sizeDelta, for example
            // (-50,-25) for a 100 by 50 rect.
            Vector3 pivotPoint = center ? rectTransform.sizeDelta / 2 : Vector2.zero;

            UIVertex vertex = UIVertex.simpleVert;
            vertex.color = color;

            // Adding 90 degrees turns the offset perpendicular to the segment. Example: A (0,0), B
            // (10,0), thickness 10, no centring gives start vertices (0,-5) and (0,5). The B-to-A
            // angle 180 minus 90 gives the same rotation, so the end vertices are (10,-5), (10,5)
            // and centre (10,0).
            var quaternion1 = Quaternion.Euler(0, 0, (GetAngle(pointA, pointB) + 90));
            vertex.position = quaternion1 * new Vector3(-thickness / 2, 0);
            vertex.position += pointA - pivotPoint;
            vh.AddVert(vertex);
            vertex.position = quaternion1 * new Vector3(thickness / 2, 0);
            vertex.position += pointA - pivotPoint;
            vh.AddVert(vertex);

            var quaternion2 = Quaternion.Euler(0, 0, (GetAngle(pointB, pointA) - 90));

            vertex.position = quaternion2 * new Vector3(-thickness / 2, 0);
            vertex.position += pointB - pivotPoint;
            vh.AddVert(vertex);

            vertex.position = quaternion2 * new Vector3(thickness / 2, 0);
            vertex.position += pointB - pivotPoint;
            vh.AddVert(vertex);

            vertex.position = pointB - pivotPoint;
            vh.AddVert(vertex);
        }

        float GetAngle(Vector2 a, Vector2 b)
        {
            // Direction from a to b in degrees, between -180 and 180.
            return (float)(Mathf.Atan2(b.y - a.y, b.x - a.x) * 180 / Mathf.PI);
        }
    }
}
