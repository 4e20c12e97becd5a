/*
 * Auto tangent modes for curve keys; Count equals the number of real modes.
 */
using UnityEngine;

public enum CurveAutoTangentModes {
	None				= 0,
	Smooth				= 1,
	Flatten				= 2,
	RightLinear			= 3,
	LeftLinear			= 4,
	BothLinear			= 5,
	Count				= 6
}
