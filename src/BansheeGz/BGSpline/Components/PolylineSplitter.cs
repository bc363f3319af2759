namespace BansheeGz.BGSpline.Components {
	
	
	using BansheeGz.BGSpline.Curve;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	
	
	/// <summary>Class computing line points</summary>
	public class PolylineSplitter{
		private SplitterBase splitter;
		private bool[] absentSections;
		private MathDataSplitter mathDataSplitter;
		private PartsPerSectionSplitter partsPerSectionSplitter;
		private PartsTotalSplitter partsTotalSplitter;


		#region methods

		/// <summary>Computes line points</summary>
		/// <param name="points">list of reults</param>
		/// <param name="math">math</param>
		/// <param name="arg">arguments</param>
		public void Split(List<Vector3> points, BGCcMath math, SplitOptions arg){
			points.Clear();
			var evaluator = math.Evaluator;
			var count = evaluator.PointsCount;
			var offset = 0;
			if (!arg.SkipAbsent){
				// The buffer only grows and is reused between calls. Entries past the current
				// section count may hold old values.
				if (absentSections == null || absentSections.Length<count){
					Array.Resize(ref absentSections, count);
				}
				// offset is the number of straight sections. With SkipAbsent it stays 0, so
				// AddPoints never reads absentSections, which may then be null.
				offset = MarkAbsentSections(evaluator, absentSections);
			}
			GetSplitter(ref splitter, math, arg)
				.AddPoints(points, offset, absentSections);

			if (!arg.ConvertToLocal){
				return;
			}

			// TargetTransform must be set when ConvertToLocal is on. Points are converted in
			// place.
			var matrix4X4 = arg.TargetTransform.worldToLocalMatrix;
			for (int i = points.Count, j = 0; j < i; j++){
				points[j] = matrix4X4.MultiplyPoint(points[j]);
			}
		}

		/// <summary>Counts the sections, where both points have absent controls</summary>
		/// <param name="evaluator">curve evaluator</param>
		/// <param name="bools">result for each section stored there (may be null)</param>
		/// <returns>number of such sections</returns>
		public static int MarkAbsentSections(CurveEvaluator evaluator, bool[] bools){
			var curve = evaluator.Curve;
			BGCurvePoint[] curvePoints = curve.Points;
			if (curvePoints.Length==0){
				return 0;
			}

			// Section i runs from point i to point i + 1. On a closed curve the last section ends
			// at point 0.
			var count = evaluator.Sections.Count;
			var expectBools = bools != null;
			var length = 0;
			// flag1 holds whether the current section's start point is absent. Example: an open
			// curve whose states are Absent, Absent, other, Absent marks only section 0 and
			// returns 1.
			var flag1 = curvePoints[0].TangentMode == BGCurvePoint.PointState.Absent;
			for (var index = 0; index<count; ++index){
				var isAbsent = (curve.Closed && index==count - 1 ? curvePoints[0] : curvePoints[index + 1]).TangentMode==BGCurvePoint.PointState.Absent;
				if (flag1 & isAbsent){ 
					//current and previous are absent
					if (expectBools){ bools[index] = true; }

					++length;
				} else if (expectBools){
					bools[index] = false;
				}
				flag1 = isAbsent;
			}
			return length;
		}

		///<summary>Returns computing strategy object</summary>
		private SplitterBase GetSplitter(ref SplitterBase splitterRef, BGCcMath math, SplitOptions arg){
			var mode = arg.Mode;
			//reuse the current object only if it handles the mode
			var flag = splitterRef == null || !splitterRef.Handles(mode);
			switch (mode){
				case BGCcSplitterPolyline.SplitMode.PartsTotal:
					if (flag){
						if (partsTotalSplitter == null){
							partsTotalSplitter = new PartsTotalSplitter();
						}

						splitterRef = partsTotalSplitter;
					}

					// Init runs on every call, even for a reused strategy, so the new count and
					// math always apply.
					partsTotalSplitter.Init(math, arg.PartsTotal);
					break;
				case BGCcSplitterPolyline.SplitMode.PartsPerSection:
					if (flag){
						if (partsPerSectionSplitter == null){
							partsPerSectionSplitter = new PartsPerSectionSplitter();
						}

						splitterRef = partsPerSectionSplitter;
					}

					partsPerSectionSplitter.Init(math, arg.PartsPerSection);
					break;
				default:
					if (flag){
						if (mathDataSplitter == null){
							mathDataSplitter = new MathDataSplitter();
						}

						splitterRef = mathDataSplitter;
					}

					mathDataSplitter.Init(math);
					break;
			}
			// Only positive values set a distance, as in the splitter's setters; a new SplitOptions
			// has both at 0, which suits every mode.
			if (arg.MinDistance > 0 || arg.MaxDistance > 0){
				if (mode!=BGCcSplitterPolyline.SplitMode.UseMathData){throw new Exception("DistanceMin and DistanceMax supported by SplitModeEnum.UseMathData mode only");}
			}
			splitterRef.MinDistance = arg.MinDistance;
			splitterRef.MaxDistance = arg.MaxDistance;

			return splitterRef;
		}
		#endregion		
		
	    #region nested
		
		/// <summary> Split call arguments</summary>
		public class SplitOptions{
			/// <summary>Do not look for sections with absent controls?</summary>
			public bool SkipAbsent;

			/// <summary>Split mode</summary>
			public BGCcSplitterPolyline.SplitMode Mode;
			
			/// <summary>total parts for PartsTotal mode</summary>
			public int PartsTotal;
			
			/// <summary>parts per section for PartsPerSection mode</summary>
			public int PartsPerSection;

			/// <summary> Convert points to the local space of TargetTransform?</summary>
			public bool ConvertToLocal;
			
			/// <summary> Transform used if ConvertToLocal equals true</summary>
			public Transform TargetTransform;
			
			/// <summary>Min distance</summary>
			public float MinDistance;
			/// <summary>Max distance</summary>
			public float MaxDistance;
		}
		
		/// <summary>Base class for point calculations strategy</summary>
		public abstract class SplitterBase{
			
			#region data
			
			///<summary>Min distance</summary>
			public float MinDistance {
				get => minDistance;
				set{
					minDistance = value;
					// Only a positive value enables clipping. Both 0 and the default -1 leave it
					// off.
					HasMinDistance = value > 0;
				}
			}

			///<summary>Max distance</summary>

			public float MaxDistance {
				get => maxDistance;
				set{
					maxDistance = value;
					HasMaxDistance = value > 0;
				}
			}

			/// <summary>Math instance</summary>
			protected BGCcMath Math;

			/// <summary>The polyline was already cut by max distance</summary>
			protected bool MaxClipped;

			///<summary>Min distance is set up</summary>
			protected bool HasMinDistance;
			
			///<summary>Max distance is set up</summary>
			protected bool HasMaxDistance;

			private float minDistance=-1;
			
			private float maxDistance=-1;
			
			#endregion

			#region methods
			
			/// <summary>Does this strategy handle the mode?</summary>
			public abstract bool Handles(BGCcSplitterPolyline.SplitMode mode);

			/// <summary>Computes the points on a section</summary>
			/// <param name="section">Section between 2 points</param>
			/// <param name="result">list to store results</param>
			protected abstract void AddSectionPoints(CurveEvaluator.SplineSection section, List<Vector3> result);
			
			public virtual void Init(BGCcMath math){
				Math = math;
				MaxClipped = false;
			}

			/// <summary>Compute polyline points</summary>
			/// <param name="result">result</param>
			/// <param name="missing">Number of sections with absent controls</param>
			/// <param name="absent">array of booleans, telling us if the section at some index has absent controls</param>
			public virtual void AddPoints(List<Vector3> result, int missing, bool[] absent){
				var evaluator = Math.Evaluator;
				var sections = evaluator.Sections;
				int count = sections.Count;
				// With a min distance, the first point comes from the clip point instead of the
				// curve start.
				if (!HasMinDistance){ result.Add(evaluator[0][0].Position); }

				for (var index1 = 0; index1 < count; ++index1){
					var section = sections[index1];

					//skip sections outside of the distance range
					if ((HasMinDistance && section.EndDistance < MinDistance) || (HasMaxDistance && section.StartDistance > MaxDistance)){continue;}

					if (missing != 0 && absent[index1]){ //straight section, only the last point is needed
						// A straight section must have at least two points here. Its start is
						// already in the list from the previous section.
						var lastPoint = section[section.PointsCount - 1];
						var previousPoint = section[section.PointsCount - 2];

						if (HasMinDistance && result.Count == 0){
							AddMinClipPoint(result, section, lastPoint, previousPoint);
						}

						if (HasMaxDistance && !MaxClipped && lastPoint.DistanceToSectionStart + section.StartDistance > MaxDistance){
							// true means the clip point ended the polyline, so the section's last
							// point is not added.
							if (AddMaxClipPoint(result, section, lastPoint, previousPoint)){ break; }
						}
						
						result.Add(lastPoint.Position);
					} else //adding points as they are
					{
						AddSectionPoints(section, result);
					}
				}
			}

			///<summary>Adds first point taking into account min distance</summary>
			protected void AddMinClipPoint(List<Vector3> result, CurveEvaluator.SplineSection section, CurveEvaluator.SplinePoint point, CurveEvaluator.SplinePoint previousPoint){
				// Example: a previous point at 2 and a point at 6 in a section starting at 10,
				// with min distance 13. The overshoot of 3 over a 4-long segment gives 0.25, the
				// spot at distance 13.
				var overshoot = (point.DistanceToSectionStart + section.StartDistance - MinDistance);
				// A point at or before the min distance (within 0.00001) adds nothing. The caller
				// then adds the point itself.
				if (!(overshoot > 0.00001f)){ return; }

				var num = 1f - overshoot / (point.DistanceToSectionStart - previousPoint.DistanceToSectionStart);

				result.Add(Vector3.Lerp(previousPoint.Position, point.Position, num));
			}

			///<summary>Adds last point taking into account max distance</summary>
			protected bool AddMaxClipPoint(List<Vector3> result, CurveEvaluator.SplineSection section, CurveEvaluator.SplinePoint point, CurveEvaluator.SplinePoint previousPoint){
				// Returns true only when a clip point was added. result must be non-empty because
				// its last entry is read.
				var distanceTo = point.DistanceToSectionStart + section.StartDistance;
				if (!(distanceTo > MaxDistance)){ return false; }

				// Compares the gap from the last added point with the segment length to pick which
				// start to interpolate from.
				var sqrMagnitude1 = Vector3.SqrMagnitude(result[result.Count - 1] - point.Position);
				var sqrMagnitude2 = Vector3.SqrMagnitude(previousPoint.Position - point.Position);
				// Only this branch sets MaxClipped, which makes MathDataSplitter skip every later
				// section.
				if (sqrMagnitude1 > sqrMagnitude2){
					//add last point
					var num2 = 1f - (distanceTo - MaxDistance) / (point.DistanceToSectionStart - previousPoint.DistanceToSectionStart);
					result.Add(Vector3.Lerp(previousPoint.Position, point.Position, num2));

					//cut path
					MaxClipped = true;
				} else{
					var num1 = Mathf.Sqrt(sqrMagnitude1);
					var distanceToAdd = distanceTo - MaxDistance;
					var num2 = 1f - distanceToAdd / num1;
					result.Add(Vector3.Lerp(result[result.Count - 1], point.Position, num2));
				}
				return true;
			}

			///<summary>Adds num points, evenly spread by distance along the section</summary>
			protected static void AddSubdivisionPoints(CurveEvaluator.SplineSection section, List<Vector3> list, int num){
				// The section start is skipped (i starts at 1) because it is already in the list.
				// Example: length 9 and num 3 add points at 3, 6 and 9. num 0 adds nothing.
				var distancePer = section.Distance/num;
				for (var i = 1; i <= num; i++){
					Vector3 position, tangent;
					section.CalcByDistance(distancePer*i, out position, out tangent, true, false);
					list.Add(position);
				}
			}
			
			#endregion
		}

		/// <summary>Splits the curve into the total number of parts</summary>
		public sealed class PartsTotalSplitter : SplitterBase
        {
			private int parts;
			private int remainder;
			private int partsPerSection;
			
			/// <summary>Initialize the strategy</summary>
			/// <param name="math">math to work with</param>
			/// <param name="parts">number of polyline parts</param>
			public void Init(BGCcMath math, int parts){
				base.Init(math);
				this.parts = parts;
			}
		   
			/// <summary>Does this strategy handle the mode?</summary>
			public override bool Handles(BGCcSplitterPolyline.SplitMode mode){ return mode == BGCcSplitterPolyline.SplitMode.PartsTotal; }		

			/// <summary>Compute polyline points</summary>
			/// <param name="result">result</param>
			/// <param name="missing">Number of sections with absent controls</param>
			/// <param name="absent">array of booleans, telling us if the section at some index has absent controls</param>
			public override void AddPoints(List<Vector3> result, int missing, bool[] absent){
				var curve = Math.Curve;
				var sections = Math.Evaluator.Sections;
				int count = sections.Count;
				// Straight sections take one part each, and the rest are spread over the other
				// sections. Example: 11 parts over 4 sections, none absent, gives 2.75, so 2 per
				// section with remainder 3. The sections then get 3, 3, 3 and 2.
				var a = (float)(parts - missing) / (count - missing);

				// AddSectionPoints uses up remainder in section order, and it is recomputed on
				// every call.
				remainder = (int)((float)(parts - missing) % (count - missing));

				partsPerSection = Mathf.FloorToInt(a);
				// With fewer parts than sections, points are sampled by distance ratio over the
				// whole curve instead of per section.
				if (parts < count){
					switch (parts){
						//in this case there should be 2 vertices
						case 1:
							result.Add(sections[0][0].Position);
							// On a closed curve the end equals the start, so the midpoint gives
							// the second vertex.
							result.Add(curve.Closed ? Math.CalcByDistanceRatio(CurveEvaluator.SplineProperty.Position, 0.5f, false) : sections[count - 1][sections[count - 1].PointsCount - 1].Position);
							break;
						//in this case there should be 3 vertices
						case 2 when curve.Closed:
							result.Add(sections[0][0].Position);
							// A closed curve with two parts becomes three points at thirds of its
							// length.
							result.Add(Math.CalcByDistanceRatio(CurveEvaluator.SplineProperty.Position, 0.3333f, false));
							result.Add(Math.CalcByDistanceRatio(CurveEvaluator.SplineProperty.Position, 0.6667f, false));
							break;
						default:
							// Adds parts + 1 points, at ratios from 0 to 1 inclusive.
							for (int index = 0; index <= parts; ++index){
								result.Add(Math.CalcByDistanceRatio(CurveEvaluator.SplineProperty.Position, index/(float) parts, false));
							}
							break;
					}
				} else{
					base.AddPoints(result, missing, absent);
				}
			}

			/// <summary>Computes the points on a section</summary>
			/// <param name="section">Section between 2 points</param>
			/// <param name="result">list to store results</param>
			protected override void AddSectionPoints(CurveEvaluator.SplineSection section, List<Vector3> result){
				int num = partsPerSection;
				if (remainder > 0){
					++num;
					--remainder;
				}
				SplitterBase.AddSubdivisionPoints(section, result, num);
			}
		}

		/// <summary>Splits each section into the same number of parts</summary>
		public sealed class PartsPerSectionSplitter : SplitterBase
        {
			private int partsPerSection;
			
			/// <summary>Does this strategy handle the mode?</summary>
			public override bool Handles(BGCcSplitterPolyline.SplitMode mode){ return mode == BGCcSplitterPolyline.SplitMode.PartsPerSection; }

			/// <summary>Initialize the strategy</summary>
			/// <param name="math">math to work with</param>
			/// <param name="partsPerSection">Number of polyline parts per section (curvePoints[i] => curvePoints[i + 1])</param>
			public void Init(BGCcMath math, int partsPerSection){
				base.Init(math);
				this.partsPerSection = partsPerSection;
			}

			/// <summary>Computes the points on a section</summary>
			/// <param name="section">Section between 2 points</param>
			/// <param name="result">list to store results</param>
			protected override void AddSectionPoints(CurveEvaluator.SplineSection section, List<Vector3> result){
				// Every non-straight section gets exactly partsPerSection points after its start.
				SplitterBase.AddSubdivisionPoints(section, result, partsPerSection);
			}
		}

		/// <summary>Uses the points, calculated by math</summary>
		public sealed class MathDataSplitter : SplitterBase
		{
			
			/// <summary>Does this strategy handle the mode?</summary>
			public override bool Handles(BGCcSplitterPolyline.SplitMode mode){ return mode == BGCcSplitterPolyline.SplitMode.UseMathData; }

			/// <summary>Computes the points on a section</summary>
			/// <param name="section">Section between 2 points</param>
			/// <param name="list">list to store results</param>
			protected override void AddSectionPoints(CurveEvaluator.SplineSection section, List<Vector3> list){
				
				//the polyline was already cut by max distance
				if (MaxClipped){ return; }

				//add all points from the section
				var sectionPoints = section.Points;
				var count = sectionPoints.Count;
				// Index 0 is skipped because it matches the end of the previous section or the
				// start point already added.
				for (var index = 1; index < count; ++index){
					var sectionPoint = sectionPoints[index];

					if (HasMinDistance && list.Count == 0){
						AddMinClipPoint(list, section, sectionPoint, sectionPoints[index - 1]);
					}
					// The section stops once a max clip point is added, and that point takes the
					// place of the section point.
					if (HasMaxDistance && AddMaxClipPoint(list, section, sectionPoint, sectionPoints[index - 1])){ break; }

					list.Add(sectionPoint.Position);
				}
			}
		}
		#endregion
	}
}
