using UnityEngine;
using BansheeGz.BGSpline.Curve;

namespace BansheeGz.BGSpline.Example
{
    /// <summary>
    /// Draws the curve once, then loops ObjectToMove along it with one pass every duration seconds.
    /// </summary>
    [RequireComponent(typeof(BGCurve))]
    [RequireComponent(typeof(LineRenderer))]
    public class BGTestCurveStatic : MonoBehaviour
    {
        private const int duration = 3;

        public GameObject ObjectToMove;

        BGCurve curve;          //ссылка на нашу кривую
        CurveEvaluator calculator;   //"задача" для вычислений
        float start;            //время старта маршрута
        float progress;         //прогресс движения 0 -> 1
        LineRenderer lineRenderer;  //визуализация



        // Use this for initialization
        void Start() {
            curve = GetComponent<BGCurve>();
            lineRenderer = GetComponent<LineRenderer>();

            //создаем задачу вычислений на основе кривой
            calculator = new CurveEvaluator(curve);
            start = Time.time;
            
            //рисуем кривую
            DrawCurve();
        }

        //метод рисует кривую
        void DrawCurve() {
            //получить 100 точек на кривой
            Vector3[] positions = new Vector3[100];

            for (int i = 0; i < 100; i++) {
                // Dividing by 99, not 100, makes i = 99 give exactly 1, so both ends of the curve
                // are drawn.
                positions[i] = calculator.GetPositionAtTime(i / 99f);
            }

            //kinda LineRenderer api
            lineRenderer.positionCount = 100;
            // Drawn only in Start; later changes to the curve are not redrawn.
            lineRenderer.SetPositions(positions);

        }

        // Update is called once per frame
        void Update() {
            //прогресс вычисляется на основе времени 
            progress = (Time.time - start) / duration;
            // At 3.02 s progress is about 1.007; the timer resets and this frame leaves the object
            // where it was.
            if (progress >= 1)
            {
                start = Time.time;
                progress = 0;
                return;
            }

            //вычисляем позицию объекта
            ObjectToMove.transform.position = calculator.GetPositionAtTime(progress);
        }
    }
}
