/*
 * Lets a cubic spline be queried by distance travelled along it rather than by spline value.
 * Initialize fills uniformSamples with value and length pairs. Each lookup clamps to the first and
 * last samples, binary-searches the bracketing pair and interpolates between them, so it relies on
 * both fields rising through the list. EvaluateForLength turns a length into a value for
 * EvaluateForValue, and the gizmo and nearest-point routines walk the curve in equal length steps
 * built on it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvino
{
	public class UniformCubicSpline : CubicSpline
	{
		List<SplineSample> uniformSamples;
		public int uniformSamplesDensity = 30;
		public int valueSamplesDensity = 100;

		
		public override void Initialize()
		{
			base.Initialize();
			
			// valueSamplesDensity sets how many samples are taken.
			SampleSpline( out uniformSamples, valueSamplesDensity );

		}
		
		public Vector3 EvaluateForLength( float in_length )
		{
			return EvaluateForValue( GetValueForLength(in_length) );
		}
		
		public float GetValueForLength( float in_length )
		{
			if ( uniformSamples == null || uniformSamples.Count == 0 )
				return 0;
			
			if ( in_length <= 0 )
				return uniformSamples[0].value;
			if ( in_length >= uniformSamples[ uniformSamples.Count - 1 ].length )
				return uniformSamples[ uniformSamples.Count - 1 ].value;
			
			// Only the length is filled in, because the length comparer orders the search.
			SplineSample templateSample = new SplineSample( 0, in_length );
			// The insert index is the first sample not shorter than in_length, so one less is the
			// sample before it. For example, lengths 0,2,5 with in_length 3 give insert index 2
			// and index 1, so the result interpolates between lengths 2 and 5.
			int index = uniformSamples.FindInsertIndexBinarySearch( templateSample, SplineSample.LengthComparer.instance ) - 1;
			// A search result of -1 or 0 leaves index outside the pair range and falls back to the
			// last sample's value.
			if( index >= 0 && index+1 < uniformSamples.Count )
			{
				return MathUtil.MapRange( uniformSamples[index].length, uniformSamples[index+1].length,
				                         uniformSamples[index].value, uniformSamples[index+1].value, in_length);
			}
			else
				return uniformSamples[ uniformSamples.Count - 1 ].value;
			
		}
		
		public float GetLengthForValue( float in_value )
		{
			if ( uniformSamples == null || uniformSamples.Count == 0 )
				return 0;
			
			// A single sample has no span to interpolate across.
			if ( uniformSamples.Count == 1 || in_value <= uniformSamples[0].value )
				return 0;
			if ( in_value >= uniformSamples[ uniformSamples.Count - 1 ].value )
				return uniformSamples[ uniformSamples.Count - 1 ].length;
			
			SplineSample templateSample = new SplineSample( in_value, 0);
			int index = uniformSamples.FindInsertIndexBinarySearch( templateSample, SplineSample.ValueComparer.instance ) - 1;
			if( index >= 0 && index+1 < uniformSamples.Count )
			{
				return MathUtil.MapRange( uniformSamples[index].value, uniformSamples[index+1].value,
				                         uniformSamples[index].length, uniformSamples[index+1].length, in_value);
			}
			else
				return uniformSamples[ uniformSamples.Count - 1 ].length;
			
		}
		
		public float GetTotalLength()
		{
			if ( uniformSamples == null || uniformSamples.Count == 0 )
				return 0;
			
			// The last sample carries the cumulative length of the whole curve.
			return uniformSamples[ uniformSamples.Count - 1 ].length;
		}
		
		public void DrawGizmoSplineAlongLength( int in_numPoints, Color in_curveColor, bool in_drawCurve, bool in_drawTangents, bool in_drawNormals, bool in_drawLengthError)
		{
			float totalLength = GetTotalLength();
			
			int len = 200;
			Vector3 lastPoint = EvaluateForLength( 0 );
			
			for ( int i = 1; i < len; i++ )
			{
				// Step i sits at i/199 of the total length, so a 398-unit curve advances 2 units
				// per step.
				float tryLength = totalLength * i / (len - 1);
				
				Vector3 curPoint = EvaluateForLength( tryLength );
				
				// Crossing with world up gives a horizontal perpendicular, which is zero for a
				// vertical segment.
				Vector3 normal = Vector3.Cross( curPoint - lastPoint, Vector3.up).normalized;
				
				if ( in_drawCurve )
				{
					Gizmos.color = new Color(0, 0, 1);
					Gizmos.DrawLine( lastPoint, curPoint );
				}
				
				if ( in_drawNormals )
				{
					if ( i % 2 == 0 )
					{
						Gizmos.color = new Color(0.5f, 0.5f, 1);
						Gizmos.DrawLine( curPoint, curPoint + normal * 1);
						Gizmos.DrawLine( curPoint, curPoint - normal * 1);
					}
				}
				
				if ( in_drawLengthError )
				{
					float checkLength = totalLength * (i - 1) / (len - 1);
					
					
					// Compares the arc-length step with the straight chord between the two points.
					// The difference, scaled by 100, is drawn in red from the chord's midpoint.
					float sampleLength = tryLength - checkLength;
					float distance = (curPoint - lastPoint).magnitude;
					
					Vector3 center = Vector3.Lerp( lastPoint, curPoint, 0.5f);
					
					Gizmos.color = new Color(1, 0, 0);
					Gizmos.DrawLine( center, center + normal * 100 * (distance- sampleLength));
				}
				lastPoint = curPoint;
				
				
			}
			
			if ( in_drawTangents )
			{
				Gizmos.color = new Color(1, 1, 0);
				for ( int i = 0; i < points.Count; i++ )
				{
					// Each control point gets two yellow strokes covering 30% of its tangent on
					// either side.
					Gizmos.DrawLine( Vector3.Lerp( points[i].pos, points[i].pos - points[i].tangent, 0.3f ), points[i].pos );
					Gizmos.DrawLine( Vector3.Lerp( points[i].pos, points[i].pos + points[i].tangent, 0.3f ), points[i].pos );
				}
			}
		}

		public void GetSplineLengthAndDistanceAt( Vector3 in_position, out float out_length, out float out_distance)
		{
			Vector3 pointMatch;
			Vector3 segPoint1;
			Vector3 segPoint2;
			// Wraps the full overload and discards the matched point and segment ends.
			GetSplineLengthAndDistanceAt( in_position, out out_length, out out_distance, out pointMatch, out segPoint1, out segPoint2);
		}

		public void GetSplineLengthAndDistanceAt( Vector3 in_position, out float out_length, out float out_distance, out Vector3 out_pointMatch, out Vector3 out_segPoint1, out Vector3 out_segPoint2)
		{
			out_length = 0;
			out_distance = 0;
			out_segPoint1 = out_segPoint2 = Vector3.zero;
			out_pointMatch = Vector3.zero;

			float totalLength = GetTotalLength();
			
			// Uses 30 positions per control point; for example, 4 points give 120 positions and
			// 119 chords.
			int len = points.Count * 30;
			
			float lastLength = 0;
			Vector3 lastPoint = EvaluateForLength( lastLength );
			
			float smallestDist = -1;
			float smallestLength = -1;
			float smallestHeight = -1;
			for ( int i = 1; i < len; i++ )
			{
				float tryLength = totalLength * i / (len - 1);
				
				Vector3 curPoint = EvaluateForLength( tryLength );

				Vector3 v = curPoint - lastPoint;
				
				// This is the projection's fraction along the chord: 0 at lastPoint and 1 at
				// curPoint.
				float t = Vector3.Dot( in_position - lastPoint, v.normalized) / v.magnitude;
				// The clamped fraction is used only for the distance. The unclamped t maps to
				// length, so a point beyond a chord end extrapolates past it.
				float clampT = Mathf.Clamp01( t );
				Vector3 pointOnSeg = lastPoint + (curPoint - lastPoint) * clampT;
				
				float dist = Vector3.Distance( in_position, pointOnSeg );
				if ( smallestDist < 0 || dist < smallestDist )
				{
					smallestDist = dist;

					smallestLength = MathUtil.MapRange (0, 1, lastLength, tryLength, t);
					Vector3 normal = Vector3.Cross( curPoint - lastPoint, Vector3.up).normalized;
					// This is a signed offset along the horizontal normal, with the sign giving
					// the side. It becomes out_distance in place of dist.
					smallestHeight = Vector3.Dot( in_position - lastPoint, normal );
					
					out_segPoint1 = lastPoint;
					out_segPoint2 = curPoint;
					out_pointMatch = pointOnSeg;
				}

				lastLength = tryLength;
				lastPoint = curPoint;
				
			}

			// With no control points the loop is skipped, and both outputs stay -1.
			out_distance = smallestHeight;
			out_length = smallestLength;
		}
	}
}
