/*
 * Converts each spline section into a polyline for lookups by recursively halving its Bezier form
 * until the pieces are flat enough. Init turns the adaptiveRecursion setting into a tolerance
 * constant that both ComputeBezier overloads use. AddSegmentsForSection clears the section's old
 * points into poolSegments and adds the start point. It then picks a cubic, quadratic or straight
 * case from which control handles exist, lets ComputeBezier add interior points in curve order,
 * and adds the end point. After that it accumulates distances and, when reparam is set, fills
 * normalizedSegment with either analytic tangents or chord directions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BansheeGz.BGSpline.Curve
{
    public class BGCcMathAdaptive : CurveEvaluator {

        /// <summary>
        /// Bounds for adaptiveRecursion. Higher values give a larger tolerance constant and so
        /// fewer points: at MIN the constant is about 1.0001, and at MAX it is about 10000.
        /// </summary>
        public const float MIN = 0.1f;
        public const float MAX = 0.999975f;
        /// <summary>
        /// Subdivision stops when the sum of squared control-polygon edge lengths falls below this
        /// value, so tiny pieces are never split further.
        /// </summary>
        public const float MIN_LENGTH = 0.01f;
        /// <summary>
        /// Levels 0 through 24 each add a midpoint, so one section can get at most 2^25 - 1
        /// interior points.
        /// </summary>
        const int MAX_DEPTH = 24;
        /// <summary>
        /// Passed to NeedToSplit so that a changed tolerance forces sections to be rebuilt.
        /// </summary>
        bool newRecursionConst;
        float adaptiveRecursionConst;
        /// <summary>
        /// K in the flatness tests. A piece is accepted once its control-polygon length is below
        /// sqrt(K) times its chord.
        /// </summary>
        float recursionConstSquared; 
        /// <summary>
        /// Holds the fourth power of the clamped adaptiveRecursion, not its square.
        /// </summary>
        float squaredRecursion;


        public BGCcMathAdaptive(BGCurve curve, Config config) : base(curve, config) {
            
        }
        public override void Init(CurveEvaluator.Config config) {
            Config castConfig = (Config) config;
            //recursion
            squaredRecursion = Mathf.Clamp(castConfig.adaptiveRecursion, MIN, MAX);
            squaredRecursion *= squaredRecursion;
            squaredRecursion *= squaredRecursion;
            adaptiveRecursionConst = 1f / (1f - squaredRecursion);
            recursionConstSquared = adaptiveRecursionConst * adaptiveRecursionConst;
            // True when nothing was calculated yet, or when the earlier config's adaptiveRecursion
            // differs from squaredRecursion by more than 0.00001. It must be set before base.Init,
            // which may rebuild sections.
            newRecursionConst = calcedConfig == null || Mathf.Abs(((Config)calcedConfig).adaptiveRecursion - squaredRecursion) > 0.00001f;
            base.Init(config);
        }

        protected override bool IsSplit(SplineSection chordCalcThread, BGCurvePoint p2, BGCurvePoint p3, int depth) {
            // Delegates to the section, adding the tolerance change to the index-change flag as a
            // reason to recalculate.
            return chordCalcThread.NeedToSplit(p2, p3, chordCalcThread.CalcLength, indicesChanged || newRecursionConst);
        }
        protected override bool CheckSplitSegment(SplineSection chordCalcThread, SplineSection lengthCalcThread) {
            return true;
        }

        protected override void AddSegmentsForSection(SplineSection chordCalcThread, BGCurvePoint p1, BGCurvePoint p4) {
            // In non-uniform mode, tangents come from the curve derivative during subdivision. In
            // uniform mode they come later from point differences.
            bool needNormalizeLength = reparam && !calcedConfig.uniform;
            //fill in section data

            List<SplinePoint> currentSegmentsList = chordCalcThread.segments;
            //clean up old data
            for (int i = 0; i < currentSegmentsList.Count; i++) {
                // Old points go back to the pool instead of being discarded, and are reused below.
                poolSegments.Add(currentSegmentsList[i]);
            }
            currentSegmentsList.Clear();

            var c1 = chordCalcThread.c1;
            var c2 = chordCalcThread.c2;
            var c3 = chordCalcThread.c3;
            var c4 = chordCalcThread.c4;
            //adaptive algo
            int nParts = ((chordCalcThread.fromControlType == BGCurvePoint.PointState.Absent ? 0 : 2) + (chordCalcThread.toControlType == BGCurvePoint.PointState.Absent ? 0 : 1));

            //initial state =============
            int index = poolSegments.Count - 1;
            SplinePoint startedSegment;
            // Takes the last pooled item, so removal does not shift the list.
            if (index >= 0) {
                startedSegment = poolSegments[index];
                poolSegments.RemoveAt(index);
            } else {
                startedSegment = new SplinePoint();
            }
            startedSegment.point = c1;
            startedSegment.length = 0;
            currentSegmentsList.Add(startedSegment);

            switch (nParts) {
                case 3:
                    // Cubic case: level 0 over the full parameter range 0 to 1.
                    ComputeBezier(chordCalcThread, c1.x, c1.y, c1.z, c2.x, c2.y, c2.z, c3.x, c3.y, c3.z, c4.x, c4.y, c4.z, 0, needNormalizeLength, 0, 1);
                    break;
                case 2:
                    // Quadratic with c2 as the control point. Passing side false makes tangents
                    // use c2.
                    ComputeBezier(chordCalcThread, c1.x, c1.y, c1.z, c2.x, c2.y, c2.z, c4.x, c4.y, c4.z, 0, false, needNormalizeLength, 0, 1);
                    break;
                case 1:
                    // Quadratic with c3 as the control point. Passing side true makes tangents use
                    // c3.
                    ComputeBezier(chordCalcThread, c1.x, c1.y, c1.z, c3.x, c3.y, c3.z, c4.x, c4.y, c4.z, 0, true, needNormalizeLength, 0, 1);
                    break;
            }

            //put the last segment
            index = poolSegments.Count - 1;
            SplinePoint endedSegment;
            if (index >= 0) {
                endedSegment = poolSegments[index];
                poolSegments.RemoveAt(index);
            } else {
                endedSegment = new SplinePoint();
            }
            // The end point is added after the recursion, so the list runs start, interior points
            // in order, end.
            endedSegment.point = c4;
            currentSegmentsList.Add(endedSegment);

            //calc lengths
            needNormalizeLength = reparam && calcedConfig.uniform;

            //begin calc - context
            SplinePoint prevSegment = currentSegmentsList[0];

            // length becomes the cumulative distance from the section start. The last point's
            // length is the polyline length of the whole section.
            for (int j = 1; j < currentSegmentsList.Count; j++) {
                SplinePoint currentSegment = currentSegmentsList[j];
                Vector3 currentPoint = currentSegment.point;
                Vector3 previousPoint = prevSegment.point;
                var dx = (double) currentPoint.x - previousPoint.x;
                var dy = (double) currentPoint.y - previousPoint.y;
                var dz = (double) currentPoint.z - previousPoint.z;
                // Differences are taken in double and only the sum is narrowed to float.
                currentSegment.length = prevSegment.length + (float) System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
                //normalized
                if (needNormalizeLength) {
                    currentSegment.normalizedSegment = Vector3.Normalize(currentPoint - previousPoint);
                }
                prevSegment = currentSegment;
            }
            
            //normalize handles
            if (reparam) {
                if (calcedConfig.uniform) {
                    //normalize first and last segment
                    SplinePoint first = startedSegment;
                    SplinePoint last = endedSegment;
                    // The start point has no predecessor, so it takes the direction toward the
                    // second point.
                    Vector3 normalized = (currentSegmentsList[1].point - startedSegment.point).normalized;
                    first.normalizedSegment = normalized;
                    // The end point copies the previous point's direction. With only two points
                    // this is the start point's chord direction.
                    last.normalizedSegment = currentSegmentsList[currentSegmentsList.Count - 2].normalizedSegment;
                } else {
                    // Endpoint tangents follow the existing handles. Case 0 uses the chord for
                    // both ends.
                    switch (nParts) {
                        case 0: {
                            SplinePoint first = startedSegment;
                            SplinePoint last = endedSegment;
                            last.normalizedSegment = first.normalizedSegment = (last.point - first.point).normalized;
                            break;
                        }
                        case 3:
                            startedSegment.normalizedSegment = Vector3.Normalize(chordCalcThread.c2 - chordCalcThread.c1);
                            endedSegment.normalizedSegment = Vector3.Normalize(chordCalcThread.c4 - chordCalcThread.c3);
                            break;
                        case 1:
                            startedSegment.normalizedSegment = Vector3.Normalize(chordCalcThread.c3 - chordCalcThread.c1);
                            endedSegment.normalizedSegment = Vector3.Normalize(chordCalcThread.c4 - chordCalcThread.c3);
                            break;
                        case 2:
                            startedSegment.normalizedSegment = Vector3.Normalize(chordCalcThread.c2 - chordCalcThread.c1);
                            endedSegment.normalizedSegment = Vector3.Normalize(chordCalcThread.c4 - chordCalcThread.c2);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Quadratic subdivision. It adds the midpoint between its left and right recursive calls,
        /// so points are appended in curve order. t1 and t2 track the sub-curve's parameter range
        /// only when addPoint is set.
        /// </summary>
        private void ComputeBezier(SplineSection self, double bA_X1, double bA_Y1,double bA_Z1, double bA_X2, double bA_Y2,double bA_Z2, double bA_X3, double bA_Y3,double bA_Z3,  int level, bool side, bool addPoint, double t1, double t2) {

            //max recursion check
            if (level > MAX_DEPTH) {
                return;
            }

            //calc vectors
            var vx = bA_X1 - bA_X2;
            var vy = bA_Y1 - bA_Y2;
            var vz = bA_Z1 - bA_Z2;

            var ux = bA_X2 - bA_X3;
            var uy = bA_Y2 - bA_Y3;
            var uz = bA_Z2 - bA_Z3;

            var wx = bA_X1 - bA_X3;
            var wy = bA_Y1 - bA_Y3;
            var wz = bA_Z1 - bA_Z3;

            var wNorm = (wx * wx + wy * wy + wz * wz);
            var vNorm = vx * vx + vy * vy + vz * vz;
            var uNorm = ux * ux + uy * uy + uz * uz;

            // With v = P1-P2 and u = P2-P3, the chord w equals v + u, so w² - v² - u² = 2 v·u.
            // Squaring turns the test below into (|v| + |u|)² < K·|w|². Clamping to 0 makes the
            // test fail, forcing a split, when K·|w|² is too small.
            var vvv = System.Math.Max(0d, wNorm * recursionConstSquared - vNorm - uNorm);

            // Example: with K ≈ 1.0032 and a chord of 10, the piece is accepted once |v| + |u| <
            // 10.016.
            if ( 4d * vNorm * uNorm < vvv * vvv 
                 || wNorm + vNorm + uNorm < MIN_LENGTH
                ) {
                return;
            }
            //subdivide
            var a1 = (bA_X1 + bA_X2) * 0.5;
            var b1 = (bA_Y1 + bA_Y2) * 0.5;
            var c1 = (bA_Z1 + bA_Z2) * 0.5;
            var a2 = (bA_X2 + bA_X3) * 0.5;
            var b2 = (bA_Y2 + bA_Y3) * 0.5;
            var c2 = (bA_Z2 + bA_Z3) * 0.5;
            var a3 = (a1 + a2) * 0.5;
            var b3 = (b1 + b2) * 0.5;
            var c3 = (c1 + c2) * 0.5;


            double middleT;

            if (addPoint) {
                middleT = (t1 + t2) * 0.5;
            } else {
                // Without addPoint no tangent is computed, so the parameter is not tracked.
                middleT = 0;
            }

            Vector3 v3 = new Vector3((float)a3, (float)b3, (float)c3);
            // Only the stored point is transformed. Recursion continues on untransformed
            // coordinates.
            if (config.type == BGCurve.FollowUp.Curve) {
                config.TransformPoint(ref v3);
            }

            ComputeBezier(self, bA_X1, bA_Y1,bA_Z1, a1, b1, c1,  a3, b3, c3,  level + 1, side, addPoint, t1, middleT);

            SplinePoint endedSegment;
            int index = poolSegments.Count - 1;
            if (index >= 0) {
                endedSegment = poolSegments[index];
                poolSegments.RemoveAt(index);
            } else {
                endedSegment = new SplinePoint();
            }
            endedSegment.point = v3;

            self.segments.Add(endedSegment);

            //normalize handle
            if (addPoint) {
                // Derivative of the whole section's quadratic at middleT, using the section's own
                // control points rather than the sub-curve's. Example: the first split uses t =
                // 0.5, and its left child uses 0.25.
                Vector3 prevSegment = side ? self.c3 : self.c2;
                endedSegment.normalizedSegment =
                    Vector3.Normalize(2 * (1 - (float) middleT) * (prevSegment - self.c1) +
                                      2 * (float) middleT * (self.c4 - prevSegment));
            }

            ComputeBezier(self, a3, b3, c3, a2, b2, c2, bA_X3, bA_Y3,bA_Z3, level + 1, side, addPoint, middleT, t2 );
        }

        //bezier3
        void ComputeBezier(SplineSection self, double x1, double y1,double z1, double x2, double y2, double z2, double x3, double y3, double z3, double x4, double y4, double z4, int level, bool addPoint, double t1, double t2 ) {

            //max limit check
            if (level > MAX_DEPTH) {
                return;
            }

            //calc vectors
            var vx = x1 - x2;
            var vy = y1 - y2;
            var vz = z1 - z2;

            var ux = x3 - x4;
            var uy = y3 - y4;
            var uz = z3 - z4;

            var wx = x2 - x3;
            var wy = y2 - y3;
            var wz = z2 - z3;

            var wx2 = x1 - x4;
            var wy2 = y1 - y4;
            var wz2 = z1 - z4;
            var wNorm = wx2 * wx2 + wy2 * wy2 + wz2 * wz2;

            var vNorm = vx * vx + vy * vy + vz * vz;
            var uNorm = ux * ux + uy * uy + uz * uz;
            var wNorm2 = wx * wx + wy * wy + wz * wz;

            // This test is the cubic form of the quadratic one. maxLen < minLen expands to (|v| +
            // |w| + |u|)² < K·|P1-P4|², so the piece is accepted once its three-edge polygon is
            // below sqrt(K) times its chord.
            var maxLen = System.Math.Sqrt(vNorm * wNorm2) + System.Math.Sqrt(wNorm2 * uNorm) + System.Math.Sqrt(vNorm * uNorm);
            var minLen = (wNorm * recursionConstSquared - wNorm2 - vNorm - uNorm) * 0.5f;

            if ( maxLen < minLen
                 || wNorm + vNorm + wNorm2 + uNorm < MIN_LENGTH
                ) {
                return;
            }

            //subdivide
            var a1 = (x1 + x2) * 0.5;
            var b1 = (y1 + y2) * 0.5;
            var c1 = (z1 + z2) * 0.5;

            var a2 = (x2 + x3) * 0.5;
            var b2 = (y2 + y3) * 0.5;
            var c2 = (z2 + z3) * 0.5;

            var a3 = (x3 + x4) * 0.5;
            var b3 = (y3 + y4) * 0.5;
            var c3 = (z3 + z4) * 0.5;

            // a4, a5 and then a6 complete the de Casteljau split. a6 is the curve point at t =
            // 0.5, the left half is (P1, a1, a4, a6), and the right half is (a6, a5, a3, P4).
            var a4 = (a1 + a2) * 0.5;
            var b4 = (b1 + b2) * 0.5;
            var c4 = (c1 + c2) * 0.5;

            var a5 = (a2 + a3) * 0.5;
            var b5 = (b2 + b3) * 0.5;
            var c5 = (c2 + c3) * 0.5;

            var a6 = (a4 + a5) * 0.5;
            var b6 = (b4 + b5) * 0.5;
            var c6 = (c4 + c5) * 0.5;

            double middleT;

            if (addPoint) {
                middleT = (t1 + t2) * 0.5;
            } else {
                middleT = 0;
            }

            //save subsegments
            Vector3 v6 = new Vector3((float)a6, (float)b6, (float)c6);
            if (config.type == BGCurve.FollowUp.Curve) {
                config.TransformPoint(ref v6);
            }
            
            // The left half recurses first so its points come before the midpoint.
            ComputeBezier(self, x1, y1,z1, a1, b1, c1, a4, b4, c4, a6, b6, c6, level + 1, addPoint, t1, middleT );

            SplinePoint endedSegment;
            int index = poolSegments.Count - 1;
            if (index >= 0) {
                endedSegment = poolSegments[index];
                poolSegments.RemoveAt(index);
            } else {
                endedSegment = new SplinePoint();
            }
            endedSegment.point = v6;
                
            self.segments.Add(endedSegment);

            //normalize handle
            if (addPoint) {

                double m1 = (1 - middleT);
                // Cubic derivative of the whole section at middleT: 3(1-t)²(c2-c1) +
                // 6(1-t)t(c3-c2) + 3t²(c4-c3).
                endedSegment.normalizedSegment =
                    Vector3.Normalize(3 * (float) (m1 * m1) * (self.c2 - self.c1) +
                                      6 * (float) (m1 * middleT) * (self.c3 - self.c2) +
                                      3 * (float) (middleT * middleT) * (self.c4 - self.c3));
            }

            // The right half covers the parameter range from middleT to t2.
            ComputeBezier(self, a6, b6, c6, a5, b5,c5,  a3, b3, c3,  x4, y4, z4, level + 1, addPoint, middleT, t2);
        }


        public override string ToString() {
            // The null-conditional call leaves an empty name when curve is null.
            return "Adaptive Math for curve (" + curve?.ToString() + "), sections=" + sectionsCount;
        }

        public new class Config : CurveEvaluator.Config {

            /// <summary>
            /// Clamped to between MIN and MAX by Init. Larger values accept flatter-looking pieces
            /// sooner and produce fewer points.
            /// </summary>
            public float adaptiveRecursion = 0.2f;

            public Config(Fields fields) : base(fields) {
            }
        }
    }
}
